// Stand-in for the Welririx web controls and events: the tree, its menus, the page commands that the
// page carries out, and the grid's posted state, built from the grid declaration of a view.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Welririx.Core;

namespace Welririx.UI.Web.Events
{
	public delegate Result EventDelegate(params object[] values);
}

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// The posted state of a tree: the node that the event is for.
	/// </summary>
	public class TreeSelectionState
	{
		public TreeSelectionState(string sActionNodeId)
		{
			ActionNodeId = sActionNodeId;
		}

		public string ActionNodeId { get; }
	}

	public class MenuCommand
	{
		public MenuCommand(string sText, string sMethod)
		{
			Text = sText;
			Method = sMethod;
		}

		public string Text { get; }
		public string Method { get; }
	}

	public class TreeNodeWeb
	{
		public TreeNodeWeb(string sId, string sText)
		{
			ID = sId;
			Text = sText;
		}

		public string ID { get; }
		public string Text { get; }
		public string IconUrl { get; set; }
		public List<MenuCommand> ContextMenu { get; } = new List<MenuCommand>();
	}

	/// <summary>
	/// A command that the page carries out; the host prints its text.
	/// </summary>
	public abstract class PageCommand
	{
		private readonly string m_text;

		protected PageCommand(string sText)
		{
			m_text = sText;
		}

		public override string ToString()
		{
			return m_text;
		}
	}

	public class CmdAddTreeNode : PageCommand
	{
		public CmdAddTreeNode(string sTreeId, string sParentId, TreeNodeWeb node, bool bExpandable)
			: base("AddTreeNode " + sParentId + " > " + node.ID + " \"" + node.Text + "\" [" + node.IconUrl + "]" +
				string.Concat(node.ContextMenu.Select(m => " menu: " + m.Text + " (" + m.Method + ")")))
		{
		}
	}

	public class CmdNoMoreTreeNodes : PageCommand
	{
		public CmdNoMoreTreeNodes(string sTreeId, string sNodeId) : base("NoMoreTreeNodes " + sNodeId)
		{
		}
	}

	public class CmdResetNode : PageCommand
	{
		public CmdResetNode(string sTreeId, string sNodeId) : base("ResetNode " + sNodeId)
		{
		}
	}

	public class CmdSwapView : PageCommand
	{
		public CmdSwapView(string sContainer, string sUrl) : base("SwapView " + sContainer + " " + Path.GetFileName(sUrl))
		{
		}
	}

	/// <summary>
	/// A grid as a view declares it, and what the page posts of it: added, updated and deleted rows.
	/// </summary>
	public class GridState
	{
		public class GridColumn
		{
			public string ID;
			public string DisplayName;
			public string DataField;
		}

		public class GridCell
		{
			public GridColumn Column;
			public object Value = "";
		}

		public class GridCells : KeyedCollection<string, GridCell>
		{
			protected override string GetKeyForItem(GridCell cell)
			{
				return cell.Column.ID;
			}
		}

		public class GridRow
		{
			public GridCells Cells { get; } = new GridCells();
		}

		private readonly List<GridColumn> m_columns;
		private readonly VisualApplet m_applet;

		private GridState(string sId, string sComponentListId, List<GridColumn> columns, VisualApplet applet)
		{
			ID = sId;
			ComponentListId = sComponentListId;
			m_columns = columns;
			m_applet = applet;
		}

		/// <summary>
		/// The grid that a view declares, keyed with its container; null when it declares none.
		/// </summary>
		internal static GridState FromView(string sFile, string sContainer, VisualApplet applet)
		{
			string sView = File.ReadAllText(sFile);
			Match grid = Regex.Match(sView, "<\\w+:Grid id=\"(\\w+)\" ComponentList=\"(\\w+)\"");
			if (!grid.Success)
			{
				return null;
			}
			List<GridColumn> columns = Regex.Matches(sView,
				"<\\w+:GridColumn id=\"(\\w+)\" DisplayName=\"([^\"]*)\" DataField=\"([\\w.]+)\"")
				.Select(m => new GridColumn { ID = m.Groups[1].Value, DisplayName = m.Groups[2].Value, DataField = m.Groups[3].Value })
				.ToList();
			string sId = sContainer == null ? grid.Groups[1].Value : sContainer + ":" + grid.Groups[1].Value;
			return new GridState(sId, grid.Groups[2].Value, columns, applet);
		}

		public string ID { get; }
		public string ComponentListId { get; }
		public List<GridRow> AddedRows { get; } = new List<GridRow>();
		public List<GridRow> UpdatedRows { get; } = new List<GridRow>();
		public List<string> DeletedKeys { get; } = new List<string>();

		/// <summary>
		/// A new, empty post of this grid.
		/// </summary>
		public GridState NewPost()
		{
			return new GridState(ID, ComponentListId, m_columns, m_applet);
		}

		/// <summary>
		/// A row with an empty cell for each column.
		/// </summary>
		public GridRow NewRow()
		{
			GridRow row = new GridRow();
			m_columns.ForEach(c => row.Cells.Add(new GridCell { Column = c }));
			return row;
		}

		/// <summary>
		/// Shows the rows of the component list, bound through the columns' data fields.
		/// </summary>
		public void Refresh(bool bBind)
		{
			if (!bBind)
			{
				return;
			}
			IEnumerable items = m_applet.CompList.GetByID(ComponentListId) as IEnumerable ?? new object[0];
			m_applet.Page.Write("Grid " + ID);
			foreach (object item in items)
			{
				m_applet.Page.Write("  " + string.Join(" | ", m_columns.Select(c => c.DisplayName + "=" + Bind(item, c.DataField))));
			}
		}

		private static object Bind(object item, string sDataField)
		{
			foreach (string sName in sDataField.Split('.'))
			{
				item = item?.GetType().GetProperty(sName)?.GetValue(item);
			}
			return item;
		}
	}
}
