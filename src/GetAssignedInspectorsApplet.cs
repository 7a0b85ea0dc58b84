using System;
using System.Collections;

using Welririx.Conversion;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Child applet that gets the inspectors' assignments of another inspection type, so that they
	/// become the default assignments of the target application type and inspection type.
	/// </summary>
	public class GetAssignedInspectorsApplet : VisualApplet
	{
		/// <summary>
		/// What is done with the assignments that the target already has.
		/// </summary>
		public enum DuplicateType
		{
			ALL,
			REPLACE,
			CONCATENTATE,
			CANCEL
		}
	}
}
