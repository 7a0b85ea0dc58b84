using System;
using System.Collections;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Datastore;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// A category of application types; categories nest under a parent category.
	/// </summary>
	public interface IApplicationTypeCategory
	{
		int ApplicationTypeCategoryKey { get; }
		string CategoryName { get; }
	}

	/// <summary>
	/// The categories under a parent category.
	/// </summary>
	public interface IApplicationTypeCategoryCollection : IEnumerable
	{
		int ParentCategory { get; set; }
		Result Load();
	}

	public class ApplicationTypeCategory : IApplicationTypeCategory
	{
		public int ApplicationTypeCategoryKey { get; set; }
		public string CategoryName { get; set; }
	}

	public class ApplicationTypeCategoryCollection : BusinessCollection<ApplicationTypeCategory>,
		IApplicationTypeCategoryCollection
	{
		public int ParentCategory { get; set; }

		/// <summary>
		/// Loads the categories under ParentCategory, when it is set.
		/// </summary>
		public Result Load()
		{
			return Fill(Database.Query("SELECT ApplicationTypeCategoryKey, CategoryName FROM ApplicationTypeCategory " +
				"WHERE @p0 = 0 OR ParentCategory = @p0 ORDER BY CategoryName", ParentCategory),
				row => new ApplicationTypeCategory
				{
					ApplicationTypeCategoryKey = Convert.ToInt32(row[0]),
					CategoryName = Convert.ToString(row[1])
				});
		}
	}
}
