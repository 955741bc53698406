/*
 * Tracks cached types together with their priorities, and on request releases the members of those
 * types that a criteria delegate selects. Types are registered with Add and dropped with
 * RemoveType. ReleaseUnusedMembers runs the delegate on each tracked type that still holds its
 * members.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Keeps the cached types of a project whose members may be released, with their priorities.
	/// </summary>
	public class TypeMembersManager {
		SourceCacheManager _CacheManager;
		Dictionary<ICachedMemberType, IPriority> _Types = new Dictionary<ICachedMemberType, IPriority>();

		public TypeMembersManager(SourceCacheManager cacheManager) {
			_CacheManager = cacheManager;
		}
		public void Add(ICachedMemberType type, MembersAccessPriority priority) {
			// Uses the indexer, so registering a type that is already present replaces its
			// priority instead of throwing.
			_Types[type] = priority;
		}
		public void RemoveType(ICachedMemberType type) {
			_Types.Remove(type);
		}
		public void ReleaseUnusedMembers(MembersReleaseCriteria criteria) {
			// Takes one timestamp for the whole pass, so every criteria call compares against the
			// same moment.
			long ticks = DateTime.Now.Ticks;
			// Types whose members are already released are skipped and stay registered.
			foreach (KeyValuePair<ICachedMemberType, IPriority> entry in _Types)
				if (!entry.Key.MembersAreReleased && criteria(entry.Key, entry.Value, ticks))
					entry.Key.ReleaseMembers();
		}
	}
}
