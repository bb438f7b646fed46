namespace EvleTia
{
	/// <summary>
	/// Something of a legacy type, but established likely not going to actually replace in existing saves
	/// </summary>
	public enum Region
	{
		/// <summary>
		/// Values are implicit (Western 0, China 1). Saves keep them, so never reorder them and add
		/// new members only at the end.
		/// </summary>
		Western,
		China
	}
}
