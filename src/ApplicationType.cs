using System;
using System.Collections;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Datastore;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// A type of application, such as a building permit, in an application type category.
	/// </summary>
	public interface IApplicationType
	{
		int ApplicationTypeKey { get; set; }
		string ApplicationType { get; }
		string Description { get; }
		Result LoadByKey();
	}

	/// <summary>
	/// The application types of a category.
	/// </summary>
	public interface IApplicationTypeCollection : IEnumerable
	{
		int ApplicationTypeCategory { get; set; }
		Result Load();
	}

	public class ApplicationType : IApplicationType
	{
		internal const string m_SELECT = "SELECT ApplicationTypeKey, ApplicationType, Description FROM ApplicationType ";

		public int ApplicationTypeKey { get; set; }
		string IApplicationType.ApplicationType
		{
			get { return Code; }
		}
		public string Code { get; set; }
		public string Description { get; set; }

		/// <summary>
		/// Loads the application type of ApplicationTypeKey; NoDataFound when there is none.
		/// </summary>
		public Result LoadByKey()
		{
			return BusinessObject.Load(Database.Query(m_SELECT + "WHERE ApplicationTypeKey = @p0", ApplicationTypeKey),
				row => Read(row));
		}

		internal ApplicationType Read(object[] row)
		{
			ApplicationTypeKey = Convert.ToInt32(row[0]);
			Code = Convert.ToString(row[1]);
			Description = Convert.ToString(row[2]);
			return this;
		}
	}

	public class ApplicationTypeCollection : BusinessCollection<ApplicationType>, IApplicationTypeCollection
	{
		public int ApplicationTypeCategory { get; set; }

		/// <summary>
		/// Loads the application types of ApplicationTypeCategory, when it is set.
		/// </summary>
		public Result Load()
		{
			return Fill(Database.Query(ApplicationType.m_SELECT + "WHERE @p0 = 0 OR ApplicationTypeCategory = @p0 " +
				"ORDER BY ApplicationType", ApplicationTypeCategory), row => new ApplicationType().Read(row));
		}
	}
}
