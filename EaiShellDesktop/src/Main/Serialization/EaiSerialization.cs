using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Janus.Windows.GridEX;
using SortOrder = Janus.Windows.GridEX.SortOrder;
using View = Janus.Windows.GridEX.View;
using Valdera.Kernel.Core;

namespace Eai.Shell.Desktop.Main.Serialization
{
	/// <summary>
	/// Saved configuration of a grid: its columns (key, caption, visibility, position, width),
	/// sort keys and grouping, and its style.
	/// </summary>
	[Serializable]
	public class EaiGridConfig
	{
		public EaiGridConfig()
		{
			Columns = new List<EaiGridColumnConfig>();
		}

		public string Name { get; set; }
		public List<EaiGridColumnConfig> Columns { get; set; }
		public bool GroupByBoxVisible { get; set; }
		public int View { get; set; }
		public int GridLines { get; set; }
		public int GridLineStyle { get; set; }
		public bool AlternatingColors { get; set; }
		public FilterMode FilterMode { get; set; }
	}

	[Serializable]
	public class EaiGridColumnConfig
	{
		public string Key { get; set; }
		public string Caption { get; set; }
		public bool Visible { get; set; }
		public int Position { get; set; }
		public int Width { get; set; }
		public int SortOrder { get; set; }
		public bool Grouped { get; set; }
	}

	public static class EaiSerializationProperties
	{
		/// <summary>What a serialized tree node stands for.</summary>
		public enum PropertyEnum { FOLDER, BOUND_GRID, TEXT_GRID }
	}

	/// <summary>
	/// Saves and loads grid configurations and folder trees, as XML files of the user's folder
	/// ("Configurations" under the application data folder).
	/// </summary>
	public static class EaiSerializationTools
	{
		private static string _folder
		{
			get { return VallaraApplicationData.UserFolder + "\\Configurations"; }
		}

		/// <summary>Copies the grid's columns (and its style when withStyle) into the configuration.</summary>
		public static void UpdateGridConfig(GridEX grid, EaiGridConfig config, bool withStyle)
		{
			config.Columns.Clear();
			GridEXTable table = grid.RootTable;
			foreach (GridEXColumn column in table.Columns)
			{
				config.Columns.Add(new EaiGridColumnConfig
				{
					Key = column.Key, Caption = column.Caption, Visible = column.Visible, Position = column.Position, Width = column.Width,
					SortOrder = (int)column.SortOrder, Grouped = column.Group != null
				});
			}
			if (withStyle)
				UpdateGridStyle(grid, config);
		}

		public static void UpdateGridStyle(GridEX grid, EaiGridConfig config)
		{
			config.GroupByBoxVisible = grid.GroupByBoxVisible;
			config.View = (int)grid.View;
			config.GridLines = (int)grid.GridLines;
			config.GridLineStyle = (int)grid.GridLineStyle;
			config.AlternatingColors = grid.AlternatingColors;
			config.FilterMode = grid.FilterMode;
		}

		public static void LoadGridConfig(GridEX grid, EaiGridConfig config)
		{
			LoadGridConfig(grid, config, true);
		}

		/// <summary>Gives the grid the configuration's columns, sort keys and groups (and style when withStyle).</summary>
		public static void LoadGridConfig(GridEX grid, EaiGridConfig config, bool withStyle)
		{
			if (config == null)
				return;
			GridEXTable table = grid.RootTable;
			table.SortKeys.Clear();
			table.Groups.Clear();
			foreach (EaiGridColumnConfig c in config.Columns)
			{
				GridEXColumn column = table.Columns[c.Key];
				if (column == null)
					continue;
				column.Caption = c.Caption;
				column.Visible = c.Visible;
				column.Position = c.Position;
				column.Width = c.Width;
				if (c.SortOrder != (int)SortOrder.None)
					table.SortKeys.Add(new GridEXSortKey(column, (SortOrder)c.SortOrder));
				if (c.Grouped)
					table.Groups.Add(new GridEXGroup(column));
			}
			if (withStyle)
			{
				grid.GroupByBoxVisible = config.GroupByBoxVisible;
				grid.View = (View)config.View;
				grid.GridLines = (GridLines)config.GridLines;
				grid.GridLineStyle = (GridLineStyle)config.GridLineStyle;
				grid.AlternatingColors = config.AlternatingColors;
				grid.FilterMode = config.FilterMode;
			}
			grid.Refetch();
		}

		public static void SaveGridConfig(EaiGridConfig config)
		{
			Directory.CreateDirectory(_folder);
			using (StreamWriter w = new StreamWriter(_folder + "\\" + config.Name + ".grid.xml"))
				new XmlSerializer(typeof(EaiGridConfig)).Serialize(w, config);
		}

		/// <summary>The saved configuration of that name, or null.</summary>
		public static EaiGridConfig LoadGridConfig(string name)
		{
			string path = _folder + "\\" + name + ".grid.xml";
			if (!File.Exists(path))
				return null;
			using (StreamReader r = new StreamReader(path))
				return (EaiGridConfig)new XmlSerializer(typeof(EaiGridConfig)).Deserialize(r);
		}

		/// <summary>Saves the folder tree (node texts, nested) under its name.</summary>
		public static void SerializeTreeView(TreeView tree, string name, EaiSerializationProperties.PropertyEnum property)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("Tree");
			root.SetAttribute("Property", property.ToString());
			doc.AppendChild(root);
			foreach (TreeNode node in tree.Nodes)
				_write(doc, root, node);
			Directory.CreateDirectory(_folder);
			doc.Save(_folder + "\\" + name + ".tree.xml");
		}

		private static void _write(XmlDocument doc, XmlElement parent, TreeNode node)
		{
			XmlElement e = doc.CreateElement("Node");
			e.SetAttribute("Text", node.Text);
			parent.AppendChild(e);
			foreach (TreeNode child in node.Nodes)
				_write(doc, e, child);
		}

		/// <summary>
		/// Reads the saved folder tree into the tree view, under a root of the given text (created
		/// when the file holds none); nodes take the image of their depth (root, folder, sub-folder).
		/// </summary>
		public static void DeserializeTreeView(TreeView tree, string name, string rootText, int rootImage, int folderImage, int subFolderImage)
		{
			string path = _folder + "\\" + name + ".tree.xml";
			if (!File.Exists(path))
				return;
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(path);
			foreach (XmlElement e in doc.DocumentElement.SelectNodes("Node"))
				tree.Nodes.Add(_read(e, 0, rootImage, folderImage, subFolderImage));
			if (tree.Nodes.Count > 0)
				tree.Nodes[0].Text = rootText;
		}

		private static TreeNode _read(XmlElement e, int depth, int rootImage, int folderImage, int subFolderImage)
		{
			int image = depth == 0 ? rootImage : (depth == 1 ? folderImage : subFolderImage);
			TreeNode node = new TreeNode(e.GetAttribute("Text"), image, image);
			foreach (XmlElement child in e.SelectNodes("Node"))
				node.Nodes.Add(_read(child, depth + 1, rootImage, folderImage, subFolderImage));
			return node;
		}
	}
}
