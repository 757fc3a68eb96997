/*
 * Lists the actions a flag can be mapped to in a State.
 */
using System;
[Serializable]
public enum CommandType {
    MoveForward, TurnRight, TurnLeft, Wave, Jump, Explode, Fire
}
