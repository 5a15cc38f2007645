using System;
using System.Windows.Forms;
using Eai.Shell.Desktop.Main;
using Eai.Services.Declarations.Model.Declaration;
using SageEdiTvaLib;

namespace Eai.Services.Declarations.Desktop
{
	/// <summary>
	/// The "tvaEditor" page: edits the document of a VAT declaration (its EDI-TVA XML) in place of
	/// the PDF form, then saves it into the declaration (when opened with save, or to make a 3519
	/// refund claim) or leaves it as it was, and goes back to the declarations page.
	/// </summary>
	internal class EdiTvaEditor : EaiProcessPage
	{
		private EdiVatDesktopService _service;
		private TextBox _document;
		private EdiDeclaration _declaration;
		private EdiDeclarationPage _page;

		public EdiTvaEditor(EdiVatDesktopService desktopService) : base(desktopService)
		{
			_service = desktopService;
			_document = new TextBox() { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };
			Panel buttons = new Panel() { Dock = DockStyle.Bottom, Height = 36 };
			Button save = new Button() { Text = "Enregistrer", Width = 90, Top = 6, Left = 6 };
			Button close = new Button() { Text = "Fermer", Width = 90, Top = 6, Left = 102 };
			save.Click += new EventHandler(_save_Click);
			close.Click += new EventHandler(_close_Click);
			buttons.Controls.Add(save);
			buttons.Controls.Add(close);
			Controls.Add(_document);
			Controls.Add(buttons);
		}

		/// <summary>True while a declaration is open in the editor.</summary>
		public bool IsLoaded { get; private set; }

		/// <summary>False opens the declaration read-only.</summary>
		public bool WithSave { get; set; }

		/// <summary>The declaration is opened to build its 3519 refund claim.</summary>
		public bool IsCreate3519 { get; set; }

		public void Open(EdiDeclaration declaration, EdiDeclarationPage page)
		{
			_declaration = declaration;
			_page = page;
			TextTitle = declaration.Description;
			if (IsCreate3519)
				_create3519();
			_document.Text = declaration.GetDeclarationDocument(false);
			_document.ReadOnly = !WithSave && !IsCreate3519;
			IsLoaded = true;
		}

		/// <summary>
		/// The 3519 refund claim that the declarations page made from a VAT return (its parties, its period and the
		/// 3519 form): the EDI-TVA library builds the form's boxes from the return, and the claim is stored as the
		/// declaration's document, ready to be completed and sent.
		/// </summary>
		private void _create3519()
		{
			EdiTVAPivot12Class pivot = new EdiTVAPivot12Class();
			pivot.Read(_declaration.GetDeclarationDocument(false));
			string xml;
			pivot.Write(out xml);
			_declaration.SetDeclarationDocument(xml);
			_declaration.WriteChecksumDeclaration();
			_page.BindingAddUpdateDeclaration(_declaration);
		}

		private void _save_Click(object sender, EventArgs e)
		{
			if (!IsLoaded || (!WithSave && !IsCreate3519))
				return;
			_declaration.SetDeclarationDocument(_document.Text);
			_declaration.WriteChecksumDeclaration();
			_page.BindingAddUpdateDeclaration(_declaration);
			_close_Click(sender, e);
		}

		private void _close_Click(object sender, EventArgs e)
		{
			IsLoaded = false;
			_declaration = null;
			_service.ShowDeclarations();
		}
	}
}
