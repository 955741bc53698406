using System;

namespace DevExpress.DXCore.MetaData {
	/// <summary>
	/// How much of a referenced assembly's metadata is read into its model.
	/// </summary>
	[Flags]
	public enum ScopeOptions {
		None = 0
	}
}
