namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Says whether a type's members are to be released, given its priority and the current time.
	/// </summary>
	public delegate bool MembersReleaseCriteria(ICachedMemberType type, IPriority priority, long ticks);
}
