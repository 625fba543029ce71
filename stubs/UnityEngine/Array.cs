// Stand-in for Unity's UnityScript.Lang.Array (Unity cannot be had here): a growing list of objects
// that copies into a typed array, with just the members the game scripts call.
using System;
using System.Collections.Generic;

namespace UnityScript.Lang {
	public class Array {
		List<object> items = new List<object>();

		public void Add (object item) {
			items.Add(item);
		}

		public int length { get { return items.Count; } }
		public int Count { get { return items.Count; } }

		public object this[int index] {
			get { return items[index]; }
			set { items[index] = value; }
		}

		/// <summary>
		/// Copies the items into a new array of that element type; an item of another type throws.
		/// </summary>
		public System.Array ToBuiltin (Type type) {
			System.Array result = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++) result.SetValue(items[i], i);
			return result;
		}
	}
}
