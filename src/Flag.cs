/*
 * Names the four flag positions used as keys in a State's command lookup.
 */
using System;

[Serializable]
public enum Flag {
    Left, LeftUp, Right, RightUp
}
