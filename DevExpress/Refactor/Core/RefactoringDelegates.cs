using DevExpress.SolriNex.Core;

namespace DevExpress.Refactor.Core {
    /// <summary>
    /// Each refactoring callback takes the same sender plus an event-args type from
    /// DevExpress.SolriNex.Core, so handlers written for those content args fit here unchanged.
    /// </summary>
    public delegate void SetUpRefactoringEventHandler(object sender, SetUpContentEventArgs ea);
    public delegate void TearDownRefactoringEventHandler(object sender, TearDownContentEventArgs ea);
    public delegate void CheckAvailabilityEventHandler(object sender, CheckContentAvailabilityEventArgs ea);
    public delegate void ApplyRefactoringEventHandler(object sender, ApplyContentEventArgs ea);
    public delegate void GetAvailabilityContextStringEventHandler(object sender, GetContentAvailabilityContextStringEventArgs ea);
    public delegate void PrepareRefactoringPreviewEventHandler(object sender, PrepareContentPreviewEventArgs ea);
    public delegate void HideRefactoringPreviewEventHandler(object sender, HideContentPreviewEventArgs ea);

    /// <summary>
    /// Kept apart from the other handlers; it carries ContentCancelledEventArgs for when a
    /// refactoring is cancelled.
    /// </summary>
    public delegate void RefactoringCancelledEventHandler(object sender, ContentCancelledEventArgs ea);

}
