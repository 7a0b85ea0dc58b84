// Stand-in for the Welririx web server and its applet framework: the page that the server talks to,
// which prints what it is told to show, and the base of the applets, with their state, views, modal
// windows, child applets, messages and grid posts.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Welririx.Collections;
using Welririx.Core;
using Welririx.Security.Validation;
using Welririx.Server;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
	/// <summary>
	/// The page shown to an applet, and the control values that the page posts.
	/// </summary>
	public class VisualContext
	{
		public string Page { get; internal set; }
		public Hashtable ControlValues { get; } = new Hashtable();
	}

	/// <summary>
	/// The browser page: it prints what it shows and posts events to the active applet.
	/// </summary>
	public class WebPage
	{
		private readonly TextWriter m_output;

		public WebPage(TextWriter output)
		{
			m_output = output;
		}

		public VisualApplet Active { get; internal set; }

		public void AddCommand(PageCommand command)
		{
			Write(command.ToString());
		}

		internal void Write(string sLine)
		{
			m_output.WriteLine(sLine);
		}

		/// <summary>
		/// Opens the named applet for the user as the active applet.
		/// </summary>
		public Result Open(string sTypeName, User user)
		{
			VisualApplet applet = ServerApplication.NewComponent(sTypeName, null, user) as VisualApplet;
			if (applet == null)
			{
				Write("Message: No applet " + sTypeName);
				return Result.Failure;
			}
			return applet.Start(this, null, null, null);
		}

		/// <summary>
		/// A page event: calls the active applet's public method of that name.
		/// </summary>
		public Result Post(string sMethod)
		{
			MethodInfo method = Active?.GetType().GetMethod(sMethod, Type.EmptyTypes);
			if (method == null)
			{
				Write("Message: No event " + sMethod);
				return Result.Failure;
			}
			return Active.Invoke(method, new object[0]);
		}

		/// <summary>
		/// A grid post: the framework calls the active applet's handlers for what it carries.
		/// </summary>
		public Result PostGrid(GridState grid)
		{
			if (grid == null)
			{
				Write("Message: No grid shown");
				return Result.Failure;
			}
			return Active.PostGrid(grid);
		}
	}

	public abstract class VisualApplet
	{
		private readonly Hashtable m_state = new Hashtable();
		private VisualApplet m_parent;
		private EventDelegate m_closed;
		private string m_pageUnderModal;

		public VisualContext VContext { get; } = new VisualContext();
		public ComponentList CompList { get; } = new ComponentList();
		public User CurrentUser { get; internal set; }
		public WebPage Page { get; private set; }

		/// <summary>
		/// The grid of the view shown last, null when it shows none.
		/// </summary>
		public GridState Grid { get; private set; }

		/// <summary>
		/// The values that the parent handed to this applet.
		/// </summary>
		protected object[] Values { get; private set; }

		/// <summary>
		/// Where the applet's views are found.
		/// </summary>
		protected string PagePath
		{
			get { return Path.GetDirectoryName(GetType().Assembly.Location); }
		}

		protected virtual string PageUrl
		{
			get { return null; }
		}

		internal Result Start(WebPage page, VisualApplet parent, EventDelegate closed, object[] values)
		{
			Page = page;
			m_parent = parent;
			m_closed = closed;
			Values = values;
			page.Active = this;
			Result result = SetDefaultValues();
			return result.IsSuccess ? InitView() : result;
		}

		internal Result Invoke(MethodInfo method, object[] args)
		{
			try
			{
				return (Result)method.Invoke(this, args);
			}
			catch (TargetInvocationException ex)
			{
				OpenErrorBox(ex.InnerException);
				return Result.Failure;
			}
		}

		internal Result PostGrid(GridState grid)
		{
			VContext.ControlValues[grid.ID] = grid;
			Result result = Result.Success;
			if (grid.DeletedKeys.Count > 0)
			{
				result = DeleteGridRows(grid, grid.ComponentListId);
			}
			if (grid.AddedRows.Count > 0)
			{
				result += AddGridRows(grid, grid.ComponentListId);
			}
			if (grid.UpdatedRows.Count > 0)
			{
				result += UpdateGridRows(grid, grid.ComponentListId);
			}
			return result;
		}

		#region State
		public void SaveStateValue(string sKey, object value)
		{
			m_state[sKey] = value;
		}

		public object GetStateValue(string sKey)
		{
			return m_state[sKey];
		}

		public void ClearStateValue(string sKey)
		{
			m_state.Remove(sKey);
		}

		public object GetControlValue(string sId)
		{
			return VContext.ControlValues[sId];
		}

		protected object NewComponent(string sTypeName, User user)
		{
			return ServerApplication.NewComponent(sTypeName, VContext, user);
		}
		#endregion

		#region Life cycle
		protected virtual Result SetDefaultValues()
		{
			return Result.Success;
		}

		protected virtual void CleanUpStateSettings()
		{
		}

		public virtual Result InitView()
		{
			return SetViewPage(PageUrl);
		}

		protected virtual Result InitialLoad()
		{
			return Result.Success;
		}

		/// <summary>
		/// Creates the named child applet, hands it the values and makes it the active applet; its
		/// CloseView calls the delegate.
		/// </summary>
		protected Result CallChildApplet(string sTypeName, EventDelegate closed, object[] values)
		{
			VisualApplet child = NewComponent(sTypeName, CurrentUser) as VisualApplet;
			if (child == null)
			{
				OpenMessageBox("No applet " + sTypeName);
				return Result.Failure;
			}
			return child.Start(Page, this, closed, values);
		}

		/// <summary>
		/// Closes the applet: the parent becomes active again and gets the values through the
		/// delegate; the top applet ends.
		/// </summary>
		protected Result CloseView(params object[] values)
		{
			CleanUpStateSettings();
			Page.Active = m_parent;
			if (m_parent == null)
			{
				Page.Write("Closed");
				return Result.Success;
			}
			Page.Write("Page " + Path.GetFileName(m_parent.VContext.Page));
			return m_closed(values);
		}
		#endregion

		#region Views
		/// <summary>
		/// Shows a page, then runs InitialLoad.
		/// </summary>
		protected Result SetViewPage(string sUrl)
		{
			return ShowPage("Page", sUrl);
		}

		protected Result OpenModalWindow(string sUrl, int nWidth, int nHeight, string sTitle)
		{
			string sPage = VContext.Page;
			Result result = ShowPage("Modal \"" + sTitle + "\"", sUrl);
			if (result.IsSuccess)
			{
				m_pageUnderModal = sPage;
			}
			return result;
		}

		/// <summary>
		/// Closes the modal window and calls the applet's public method with the values.
		/// </summary>
		protected Result CloseModalView(string sMethod, object[] values)
		{
			Result result = ShowPage("Page", m_pageUnderModal);
			return result.IsSuccess ? Invoke(GetType().GetMethod(sMethod), new object[] { values }) : result;
		}

		protected Result SwapView(string sContainer, string sUrl)
		{
			CmdSwapView cmd;
			return SwapView(sContainer, sUrl, out cmd);
		}

		/// <summary>
		/// Loads a view into a container, showing its grid.
		/// </summary>
		protected Result SwapView(string sContainer, string sUrl, out CmdSwapView cmd)
		{
			cmd = new CmdSwapView(sContainer, sUrl);
			if (!ViewExists(sUrl))
			{
				return Result.Failure;
			}
			Page.AddCommand(cmd);
			Grid = GridState.FromView(sUrl, sContainer, this);
			Grid?.Refresh(true);
			return Result.Success;
		}

		private Result ShowPage(string sKind, string sUrl)
		{
			if (!ViewExists(sUrl))
			{
				return Result.Failure;
			}
			Page.Write(sKind + " " + Path.GetFileName(sUrl));
			VContext.Page = sUrl;
			GridState grid = GridState.FromView(sUrl, null, this);
			Result result = InitialLoad();
			if (grid != null)
			{
				Grid = grid;
				grid.Refresh(true);
			}
			return result;
		}

		private bool ViewExists(string sUrl)
		{
			if (sUrl == null || !File.Exists(sUrl))
			{
				OpenMessageBox("View not found: " + sUrl);
				return false;
			}
			return true;
		}
		#endregion

		#region Messages
		protected void OpenErrorBox(Exception ex)
		{
			Page.Write("Error: " + ex.Message);
		}

		protected void OpenMessageBox(string sText)
		{
			Page.Write("Message: " + sText);
		}

		/// <summary>
		/// Shows a validation message at a control; a failed Result.
		/// </summary>
		protected Result SetValidationMessage(string sControlId, string sText)
		{
			Page.Write("Validation " + sControlId + ": " + sText);
			return Result.Failure;
		}

		/// <summary>
		/// The framework's handler for a system popup: shows the returned value.
		/// </summary>
		public Result SystemPopupClosed(params object[] values)
		{
			Page.Write("Popup returned: " + string.Join(", ", values));
			return Result.Success;
		}
		#endregion

		#region Grid posts
		protected virtual Result AddGridRows(GridState grid, string sComp)
		{
			return Result.Success;
		}

		protected virtual Result AddGridRows(GridState grid)
		{
			return Result.Success;
		}

		protected virtual Result UpdateGridRows(GridState grid, string sComp)
		{
			return Result.Success;
		}

		protected virtual Result UpdateGridRows(GridState grid)
		{
			return Result.Success;
		}

		protected virtual Result DeleteGridRows(GridState grid, string sComp)
		{
			return Result.Success;
		}

		protected virtual Result DeleteGridRows(GridState grid)
		{
			return Result.Success;
		}
		#endregion
	}
}
