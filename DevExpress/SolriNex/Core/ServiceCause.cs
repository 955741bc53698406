using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Why a service is being initialized.
	/// </summary>
	public enum InitializeCause
	{
		Startup
	}

	/// <summary>
	/// Why a service is being finalized.
	/// </summary>
	public enum FinalizeCause
	{
		Shutdown
	}
}
