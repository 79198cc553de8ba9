using System;

namespace Jalmeria.Attribute
{
	/// <summary>
	/// Field to save in a JSON serialization
	/// </summary>
	public class FieldToSave : System.Attribute
	{
		/// <summary>
		/// Carries no data, so only its presence on a field can be checked.
		/// </summary>
		public FieldToSave()
		{
		}
	}
}
