using System;

namespace TalviNia.Analytics
{
	// Interface used to facilitate cleaner registration of LeanplumVariables
	public interface ILeanplumVariable
	{
		string name { get; }
		string valueString { get; }
		string defaultValueString { get; }
		/// <summary>
		/// Values are exposed as strings, so variables of different types can be listed together.
		/// </summary>
		DateTime lastUpdatedOn { get; }

		void RegisterVar();
	}
}
