/*
 * Inspector-editable form of State holding one command list per flag, turned into a State by
 * implicit conversion.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class SerializableState {
	public List<CommandType> LeftFlag;
	public List<CommandType> RightFlag;
	public List<CommandType> UpLeftFlag;
	public List<CommandType> UpRightFlag;

	/// <summary>
	/// The lists go into the dictionary by reference; a null list becomes a null entry.
	/// </summary>
	public static implicit operator State(SerializableState s) {
		var dict = new Dictionary<Flag, List<CommandType>>();
		dict.Add(Flag.Left, s.LeftFlag);
		dict.Add(Flag.Right, s.RightFlag);
		dict.Add(Flag.RightUp, s.UpRightFlag);
		dict.Add(Flag.LeftUp, s.UpLeftFlag);
		return new State(dict);
	}
}
