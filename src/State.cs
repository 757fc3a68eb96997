/*
 * Looks up which commands each Flag stands for.
 */
using System.Collections.Generic;

public class State {
	private Dictionary<Flag, List<CommandType>> flagInterpretations = new Dictionary<Flag, List<CommandType>>();
	public State(Dictionary<Flag, List<CommandType>> flagInterpretations) {
		SetFlagInterpretations(flagInterpretations);
	}

	public void SetFlagInterpretations(Dictionary<Flag, List<CommandType>> flagInterpretations) {
		// Keeps the caller's dictionary itself, replacing the empty one from the field
		// initializer.
		this.flagInterpretations = flagInterpretations;
	}

	public List<CommandType> GetCommands(Flag flag) {
		// Throws KeyNotFoundException for a flag missing from the dictionary.
		return flagInterpretations[flag];
	}	
}
