using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The friend assemblies (InternalsVisibleTo) one file declares; arguments that are not
	/// literals wait in UnresolvedExpressions until they can be resolved.
	/// </summary>
	public class FriendAssemblies {
		List<string> _FriendAssembliesNames = new List<string>();
		ArrayList _UnresolvedExpressions = new ArrayList();

		public void Add(string name) {
			// "Name, PublicKey=..." names the assembly before the first comma.
			name = name.Split(',')[0].Trim();
			if (!_FriendAssembliesNames.Contains(name))
				_FriendAssembliesNames.Add(name);
		}
		public void AddUnresolved(IExpression expression) {
			_UnresolvedExpressions.Add(expression);
		}
		public List<string> FriendAssembliesNames {
			get { return _FriendAssembliesNames; }
		}
		public ArrayList UnresolvedExpressions {
			get { return _UnresolvedExpressions; }
		}
	}
}
