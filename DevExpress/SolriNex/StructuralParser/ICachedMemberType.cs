namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A cached type whose members a TypeMembersManager may release from memory and load again.
	/// </summary>
	public interface ICachedMemberType {
		bool MembersAreReleased { get; }
		TypeMembersManager MembersManager { get; }
		void ReleaseMembers();
	}
}
