using System;
using System.Threading;

namespace DevExpress.SolriNex.Text
{
	/// <summary>
	/// Hands out one reused builder per thread; a request clears it, so a builder is good until
	/// the next request on the same thread.
	/// </summary>
	public class SharedStringBuilderManager : IDisposable
	{
		private ThreadLocal<SharedStringBuilder> _Builders =
			new ThreadLocal<SharedStringBuilder>(delegate { return new SharedStringBuilder(); });

		public SharedStringBuilder Request()
		{
			SharedStringBuilder builder = _Builders.Value;
			builder.Length = 0;
			return builder;
		}

		public void Dispose()
		{
			_Builders.Dispose();
		}
	}
}
