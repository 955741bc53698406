/*
 * Empty event-argument types, one for each step of a content item's life: set up, tear down,
 * availability check, apply, context string, preview shown and hidden, cancelled; none carries
 * data.
 */
using System;

namespace DevExpress.SolriNex.Core
{
	// The arguments the refactoring callbacks (DevExpress.Refactor.Core) receive.
	public class SetUpContentEventArgs : EventArgs { }
	public class TearDownContentEventArgs : EventArgs { }
	public class CheckContentAvailabilityEventArgs : EventArgs { }
	public class ApplyContentEventArgs : EventArgs { }
	public class GetContentAvailabilityContextStringEventArgs : EventArgs { }
	public class PrepareContentPreviewEventArgs : EventArgs { }
	public class HideContentPreviewEventArgs : EventArgs { }
	public class ContentCancelledEventArgs : EventArgs { }
}
