using System;
using System.Collections;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Datastore;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// A type of inspection that an application type calls for.
	/// </summary>
	public interface IInspectionType
	{
		int InspectionTypeKey { get; set; }
		string Code { get; }
		string Description { get; }
	}

	/// <summary>
	/// The inspection types of an application type.
	/// </summary>
	public interface IInspectionTypeCollection : IEnumerable
	{
		int ApplicationType { get; set; }
		Result Load();
	}

	public class InspectionType : IInspectionType
	{
		public int InspectionTypeKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
	}

	public class InspectionTypeCollection : BusinessCollection<InspectionType>, IInspectionTypeCollection
	{
		public int ApplicationType { get; set; }

		/// <summary>
		/// Loads the inspection types of ApplicationType, when it is set.
		/// </summary>
		public Result Load()
		{
			return Fill(Database.Query("SELECT InspectionTypeKey, Code, Description FROM InspectionType " +
				"WHERE @p0 = 0 OR ApplicationType = @p0 ORDER BY Code", ApplicationType),
				row => new InspectionType
				{
					InspectionTypeKey = Convert.ToInt32(row[0]),
					Code = Convert.ToString(row[1]),
					Description = Convert.ToString(row[2])
				});
		}
	}
}
