namespace Common.Controls.FAB
{
	/// <summary>
	/// Available sizes for FabButton
	/// </summary>
	public enum FabSize
	{
		/// <summary>
		/// This is the normal sized Floating Action Button.
		/// </summary>
		Normal,
		/// <summary>
		/// This is the mini sized Flowing Action Button.
		/// </summary>
		Mini
	}
}
