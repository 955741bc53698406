using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Base of the services SolriNex starts: each is initialized once when created and finalized
	/// when it shuts down.
	/// </summary>
	public abstract class Service
	{
		protected Service()
		{
		}

		protected internal virtual void InitializeService(InitializeCause cause)
		{
		}

		protected internal virtual void FinalizeService(FinalizeCause cause)
		{
		}

		protected internal abstract string Name { get; }
	}
}
