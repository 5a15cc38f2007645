using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Desktop
{
	/// <summary>
	/// VallaraImageList est un contrôle possédant les mêmes propriétés qu'un ImageList, mais posséde en plus un ResourcePath.<br/>
	/// Cela permet de déclarer le chemin relatif des images a charger dans la resource d'une assembly.
	/// Lorsqu'une image  du controle est utilisée dans la valeur de la propriété d'un autre composant,
	/// on a alors qu'a donner le chemin des images à utiliser. ex: Images/        
	/// </summary>
	public class VallaraImageList : Component
	{
		private ImageList _imageList;
		private string _resourcePath;

		private Form _form;
		private VallaraEnum _indexEnum;

		public VallaraImageList()
		{
			// The parameterless form keeps its ImageList outside any container; the other
			// constructor adds it to the container given.
			_imageList = new ImageList();
			// Resource names use dots, not slashes, so the path ends with a dot.
			_resourcePath = "Images.";
		}

		public VallaraImageList(IContainer container)
		{
			_resourcePath = "Images.";
			_imageList = new ImageList(container);
		}

		public override ISite Site
		{
			get
			{
				return base.Site;
			}
			set
			{
				// Container comes from the current Site, so the ImageList must be removed before
				// the Site is cleared.
				if(value == null)
				{
					Container.Remove(_imageList);
				}
				base.Site = value;
				_init();
			}

		}

		private void _init()
		{
			//on cherche la référence au formulaire.
			if(Container != null)
			{
				IEnumerator i = Container.Components.GetEnumerator();
				// Keeps the first Form found in the container.
				while(i.MoveNext() && _form == null)
				{
					object o = i.Current;
					if(o is Form)
					{
						_form = (Form)o;
					}
				}
			}

			// Nothing loads until IndexEnum is set, so earlier setters only store their values.
			if(_indexEnum == null)
			{
				return;
			}

			System.Diagnostics.Debug.WriteLine(_indexEnum.GetType().FullName);
			Type type = _indexEnum.GetType();
			VallaraDomain dom = VallaraDomain.Lookup(type);
			System.Diagnostics.Debug.WriteLine("dom:"+dom);

			try
			{
			// Clearing first stops repeated calls from stacking copies. If a load fails, the
			// images added before it stay.
			_imageList.Images.Clear();

			// Bitmap(Type, string) looks the name up in the enum type's assembly, scoped to its
			// namespace. With "Images." this gives "<namespace>.Images.1.jpg".
			_imageList.Images.Add(new Bitmap(type, _resourcePath + "1.jpg"));
			_imageList.Images.Add(new Bitmap(type, _resourcePath + "2.jpg"));
			_imageList.Images.Add(new Bitmap(type, _resourcePath + "3.jpg"));
			}
			catch(Exception e)
			{
				MessageBox.Show("error : "+e);
			}

			if(_form != null)
			{
				// Repaints the form so controls using these images show the new ones.
				_form.Refresh();
			}
		}

		[Category("Appearance")]
		public ColorDepth ColorDepth
		{
			get { return _imageList.ColorDepth; }
			set { _imageList.ColorDepth = value; }
		}

		[Category("Appearance")]
		public ImageList.ImageCollection Images
		{
			get { return _imageList.Images; }
		}

		[Category("Comportement")]
		public Size ImageSize
		{
			get { return _imageList.ImageSize; }
			set { _imageList.ImageSize = value; }
		}

		[Category("Comportement")]
		public Color TransparentColor
		{
			get { return _imageList.TransparentColor; }
			set { _imageList.TransparentColor = value; }
		}

		public string ResourcePath
		{
			get
			{
				return _resourcePath;
			}
			set
			{
				_resourcePath = value;
				_init();
			}
		}

		public VallaraEnum IndexEnum
		{
			get
			{
				return _indexEnum;
			}
			set
			{
				_indexEnum = value;
				_init();
			}
		}

		/// <summary>
		/// Permet de récupérer l'ImageList qui est contenu dans le contrôle "VallaraImageList"
		/// </summary>
		public ImageList ImageList
		{
			get { return _imageList; }
		}
	}
}
