// Stand-in for the core of the Welririx framework: results, conversion, component lists, the base of
// collections, the signed-in user (a plain stand-in for the sign-in service), component creation and
// the datastore (one SQLite file).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace Welririx.Core
{
	/// <summary>
	/// The outcome of an operation: a success, a success that found nothing, or a failure.
	/// </summary>
	public class Result
	{
		public static readonly Result Success = new Result(0);
		public static readonly Result NoDataFound = new Result(100);
		public static readonly Result Failure = new Result(-1);

		private Result(int nCode)
		{
			Code = nCode;
		}

		public int Code { get; }

		public bool IsSuccess
		{
			get { return Code >= 0; }
		}

		public bool IsNoDataFound
		{
			get { return Code == NoDataFound.Code; }
		}

		/// <summary>
		/// The sum keeps a failure, else a NoDataFound.
		/// </summary>
		public static Result operator +(Result a, Result b)
		{
			if (!a.IsSuccess)
			{
				return a;
			}
			return !b.IsSuccess || b.IsNoDataFound ? b : a;
		}
	}
}

namespace Welririx.Core.Business
{
	using Welririx.Core;

	public static class BusinessObject
	{
		/// <summary>
		/// Reads the first row into a component; NoDataFound when there are no rows.
		/// </summary>
		public static Result Load(List<object[]> rows, Action<object[]> read)
		{
			if (rows.Count == 0)
			{
				return Result.NoDataFound;
			}
			read(rows[0]);
			return Result.Success;
		}
	}

	/// <summary>
	/// Base of the component collections: the items, their count and enumeration.
	/// </summary>
	public abstract class BusinessCollection<T> : IEnumerable
	{
		private readonly List<T> m_items = new List<T>();

		public int Count
		{
			get { return m_items.Count; }
		}

		public Result Clear()
		{
			m_items.Clear();
			return Result.Success;
		}

		public IEnumerator GetEnumerator()
		{
			return m_items.GetEnumerator();
		}

		/// <summary>
		/// Replaces the items with one item a row; NoDataFound when there are no rows.
		/// </summary>
		protected Result Fill(List<object[]> rows, Func<object[], T> item)
		{
			m_items.Clear();
			m_items.AddRange(rows.Select(item));
			return m_items.Count == 0 ? Result.NoDataFound : Result.Success;
		}
	}
}

namespace Welririx.Conversion
{
	public static class Converter
	{
		/// <summary>
		/// The value as an int, 0 when it is no number.
		/// </summary>
		public static int CastToInt(object value)
		{
			int nValue;
			return value != null && int.TryParse(value.ToString(), out nValue) ? nValue : 0;
		}
	}
}

namespace Welririx.Collections
{
	/// <summary>
	/// Components kept by an applet under an id.
	/// </summary>
	public class ComponentList
	{
		private readonly Hashtable m_components = new Hashtable();

		public void Add(object component, string sId)
		{
			m_components[sId] = component;
		}

		public object GetByID(string sId)
		{
			return m_components[sId];
		}
	}
}

namespace Welririx.Security.Validation
{
	/// <summary>
	/// Stand-in for the sign-in service's user: the host builds it with the access rights it holds.
	/// </summary>
	public class User
	{
		private readonly HashSet<int> m_rights;

		public User(IEnumerable<int> rights)
		{
			m_rights = new HashSet<int>(rights);
		}

		public bool HasAccess(int nRight)
		{
			return m_rights.Contains(nRight);
		}
	}
}

namespace Welririx.Server
{
	using Welririx.Security.Validation;
	using Welririx.UI.Web;

	public static class ServerApplication
	{
		/// <summary>
		/// Creates the named class from the loaded assemblies, or from the assembly that its
		/// namespace names, and hands it the user; null when there is no such class.
		/// </summary>
		public static object NewComponent(string sTypeName, object context, User user)
		{
			Type type = AppDomain.CurrentDomain.GetAssemblies()
				.Select(a => a.GetType(sTypeName)).FirstOrDefault(t => t != null);
			string sAssembly = sTypeName;
			while (type == null && sAssembly.Contains('.'))
			{
				sAssembly = sAssembly.Substring(0, sAssembly.LastIndexOf('.'));
				try
				{
					type = Assembly.Load(sAssembly).GetType(sTypeName);
				}
				catch (IOException)
				{
				}
			}
			if (type == null)
			{
				return null;
			}
			object component = Activator.CreateInstance(type);
			VisualApplet applet = component as VisualApplet;
			if (applet != null)
			{
				applet.CurrentUser = user;
			}
			return component;
		}
	}
}

namespace Welririx.Datastore
{
	/// <summary>
	/// The datastore: the SQLite database file that FileName names.
	/// </summary>
	public static class Database
	{
		public static string FileName;

		/// <summary>
		/// Runs a query with its values as parameters @p0, @p1...; one array of values a row.
		/// </summary>
		public static List<object[]> Query(string sSql, params object[] values)
		{
			List<object[]> rows = new List<object[]>();
			using (SqliteConnection con = Open())
			using (SqliteDataReader reader = Command(con, sSql, values).ExecuteReader())
			{
				while (reader.Read())
				{
					object[] row = new object[reader.FieldCount];
					reader.GetValues(row);
					rows.Add(row);
				}
			}
			return rows;
		}

		/// <summary>
		/// Runs a command with its values as parameters @p0, @p1...; the rows it changed.
		/// </summary>
		public static int Execute(string sSql, params object[] values)
		{
			using (SqliteConnection con = Open())
			{
				return Command(con, sSql, values).ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Runs the SQL statements of a file.
		/// </summary>
		public static void RunScript(string sFile)
		{
			Execute(File.ReadAllText(sFile));
		}

		private static SqliteConnection Open()
		{
			SqliteConnection con = new SqliteConnection("Data Source=" + FileName);
			con.Open();
			return con;
		}

		private static SqliteCommand Command(SqliteConnection con, string sSql, object[] values)
		{
			SqliteCommand cmd = con.CreateCommand();
			cmd.CommandText = sSql;
			for (int i = 0; i < values.Length; i++)
			{
				cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
			}
			return cmd;
		}
	}
}
