namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The priority of a type registered by the project cache.
	/// </summary>
	public class MembersAccessPriority : IPriority {
	}
}
