// The start: does the web server's part for the inspection assignment setup applet on the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Welririx.Datastore;
using Welririx.Security.Validation;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Building.Example
{
	public static class Program
	{
		private const string m_APPLET = "Welririx.CDR.Building.InspectionAssignmentSetupApplet";
		private const string m_APPTYPE_TREE_ID = "trApplicationTypeTree";

		/// <summary>
		/// dotnet run --project example -- --db FILE [--sql FILE]... [--rights 3701,3703]
		/// </summary>
		public static void Main(string[] args)
		{
			WebPage page = Start(args, Console.Out);
			string sLine;
			while ((sLine = Console.ReadLine()) != null && Execute(page, sLine))
			{
			}
		}

		/// <summary>
		/// Opens the database, creating it when new, runs the SQL files into it, signs in a user
		/// holding the rights and opens the applet.
		/// </summary>
		public static WebPage Start(string[] args, TextWriter output)
		{
			List<string> sqlFiles = new List<string>();
			int[] rights = new int[0];
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--db":
						Database.FileName = args[i + 1];
						break;
					case "--sql":
						sqlFiles.Add(args[i + 1]);
						break;
					case "--rights":
						rights = args[i + 1].Split(',').Select(int.Parse).ToArray();
						break;
				}
			}
			if (!File.Exists(Database.FileName))
			{
				Database.RunScript(Path.Combine(AppContext.BaseDirectory, "InspectionAssignment.sql"));
			}
			sqlFiles.ForEach(Database.RunScript);
			WebPage page = new WebPage(output);
			page.Open(m_APPLET, new User(rights));
			return page;
		}

		/// <summary>
		/// Carries out one console line; false when the session ends.
		/// </summary>
		public static bool Execute(WebPage page, string sLine)
		{
			string[] words = sLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return true;
			}
			if (words[0] == "quit" || page.Active == null)
			{
				return false;
			}
			switch (words[0])
			{
				case "set":
					page.Active.VContext.ControlValues[words[1]] = string.Join(" ", words.Skip(2));
					break;
				case "add":
				case "update":
				case "delete":
					page.PostGrid(NewGridPost(page.Active.Grid, words));
					break;
				default:
					if (words.Length > 1)
					{
						page.Active.VContext.ControlValues[m_APPTYPE_TREE_ID] = new TreeSelectionState(words[1]);
					}
					page.Post(words[0]);
					break;
			}
			return page.Active != null;
		}

		/// <summary>
		/// A post of the grid shown: "add COLUMN=VALUE...", "update COLUMN=VALUE..." or "delete KEY".
		/// </summary>
		private static GridState NewGridPost(GridState shown, string[] words)
		{
			GridState grid = shown?.NewPost();
			if (grid == null || words.Length < 2)
			{
				return grid;
			}
			if (words[0] == "delete")
			{
				grid.DeletedKeys.Add(words[1]);
				return grid;
			}
			GridState.GridRow row = grid.NewRow();
			foreach (string sCell in words.Skip(1))
			{
				int nIndex = sCell.IndexOf('=');
				row.Cells[sCell.Substring(0, nIndex)].Value = sCell.Substring(nIndex + 1);
			}
			(words[0] == "add" ? grid.AddedRows : grid.UpdatedRows).Add(row);
			return grid;
		}
	}
}
