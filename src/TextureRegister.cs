/*
 * Serves a Texture2D and a Sprite for each TileType from one ScriptableObject asset loaded from
 * Resources on first use. The asset holds two parallel sets of fields, one texture and one sprite
 * per tile kind; GetTexture and GetSprite go through the lazily cached instance to switch
 * statements that pick the matching field. Values outside the enum throw, and Blank, the one
 * member without its own case, falls back to the Empty fields.
 */
using UnityEngine;
using System;
using System.ComponentModel;

public class TextureRegister : ScriptableObject {
    public const string path = "TextureRegister";
    private static TextureRegister _instance;
	/// <summary>
	/// One texture per tile kind, set in the asset; PushPlayerBack_T serves
	/// TileType.Push_Player_Back.
	/// </summary>
	public Texture2D Empty_T;
	public Texture2D Wall_T;
	public Texture2D StateChangeRed_T;
	public Texture2D StateChangeBlue_T;
	public Texture2D StateChangeYellow_T;
	public Texture2D StateChangeGreen_T;
	public Texture2D StartTile_T;
	public Texture2D WinTile_T;
    public Texture2D Hole_T;
    public Texture2D PushPlayerBack_T;
	public Texture2D Push_Player_N_T;
    public Texture2D Push_Player_S_T;
    public Texture2D Push_Player_E_T;
    public Texture2D Push_Player_W_T;
    public Texture2D Set_Direction_N_T;
    public Texture2D Set_Direction_S_T;
    public Texture2D Set_Direction_E_T;
    public Texture2D Set_Direction_W_T;
	public Texture2D Enemy_FacingNorth_T;
	public Texture2D Enemy_FacingSouth_T;
	public Texture2D Enemy_FacingEast_T;
	public Texture2D Enemy_FacingWest_T;


	/// <summary>
	/// Sprite counterparts of the texture fields above, in the same order.
	/// </summary>
	public Sprite Empty;
	public Sprite Wall;
	public Sprite StateChangeRed;
	public Sprite StateChangeBlue;
	public Sprite StateChangeYellow;
	public Sprite StateChangeGreen;
	public Sprite StartTile;
	public Sprite WinTile;
    public Sprite Hole;
    public Sprite PushPlayerBack;
	public Sprite Push_Player_N;
    public Sprite Push_Player_S;
    public Sprite Push_Player_E;
    public Sprite Push_Player_W;
    public Sprite Set_Direction_N;
    public Sprite Set_Direction_S;
    public Sprite Set_Direction_E;
    public Sprite Set_Direction_W;
	public Sprite Enemy_FacingNorth;
	public Sprite Enemy_FacingSouth;
	public Sprite Enemy_FacingEast;
	public Sprite Enemy_FacingWest;

    //Creates the instance
    private static TextureRegister instance {
        get {
            if(_instance == null) {
                // If no asset exists at this path the field stays null, so GetTexture and
                // GetSprite throw NullReferenceException and each later call retries the load.
                _instance = Resources.Load<TextureRegister>(path);
            }
            return _instance;
        }
    }

    //Returns the texture dependent on the type
    public static Texture2D GetTexture(TileType type) {
        return instance.Get_T (type);
    }

    private Texture2D Get_T(TileType type) {
		// Casts such as (TileType)99 are rejected here with InvalidEnumArgumentException naming
		// the parameter and value, rather than reaching the default case and getting Empty_T.
		if (!Enum.IsDefined(typeof(TileType), type)) {
			throw new InvalidEnumArgumentException("type", (int)type, typeof(TileType));
		}
		// Each case returns the field for the same tile kind, e.g. TileType.Hole gives Hole_T.
		switch (type) {
			case TileType.Wall: {
					return Wall_T;
				}
			case TileType.StateChangeBlue: {
					return StateChangeBlue_T;
				}
			case TileType.StateChangeGreen: {
					return StateChangeGreen_T;
				}
			case TileType.StateChangeYellow: {
					return StateChangeYellow_T;
				}
			case TileType.StateChangeRed: {
					return StateChangeRed_T;
				}
            case TileType.Push_Player_Back: {
                    return PushPlayerBack_T;
                }
			case TileType.Start: {
					return StartTile_T;
				}
			case TileType.Goal: {
					return WinTile_T;
				}
            case TileType.Hole: {
                    return Hole_T;
                }
            case TileType.Push_Player_N: {
                    return Push_Player_N_T;
                }
            case TileType.Push_Player_S: {
                    return Push_Player_S_T;
                }
            case TileType.Push_Player_E: {
                    return Push_Player_E_T;
                }
            case TileType.Push_Player_W: {
                    return Push_Player_W_T;
                }
            case TileType.Set_Direction_N: {
                    return Set_Direction_N_T;
                }
            case TileType.Set_Direction_S: {
                    return Set_Direction_S_T;
                }
            case TileType.Set_Direction_E: {
                    return Set_Direction_E_T;
                }
            case TileType.Set_Direction_W: {
                    return Set_Direction_W_T;
                }
            case TileType.Enemy_FacingEast: {
					return Enemy_FacingEast_T;
				}
			case TileType.Enemy_FacingWest: {
					return Enemy_FacingWest_T;
				}
			case TileType.Enemy_FacingNorth: {
					return Enemy_FacingNorth_T;
				}
			case TileType.Enemy_FacingSouth: {
					return Enemy_FacingSouth_T;
				}
			// Only Blank reaches this default, since every other member has a case; a new member
			// added without a case would also get Empty_T.
			default: {
					return Empty_T;
				}
		}
    }

    //Returns the sprite dependent on the type
    public static Sprite GetSprite(TileType type) {
        return instance.Get(type);
    }

    private Sprite Get(TileType type) {
		// Same range check as Get_T, so undefined values throw before the switch.
		if (!Enum.IsDefined(typeof(TileType), type)) {
			throw new InvalidEnumArgumentException("type", (int)type, typeof(TileType));
		}
        // Mirrors Get_T case for case but returns Sprite fields, e.g. TileType.Goal gives WinTile.
        switch (type) {
			case TileType.Wall: {
					return Wall;
				}
			case TileType.StateChangeBlue: {
					return StateChangeBlue;
				}
			case TileType.StateChangeGreen: {
					return StateChangeGreen;
				}
			case TileType.StateChangeYellow: {
					return StateChangeYellow;
				}
			case TileType.StateChangeRed: {
					return StateChangeRed;
				}
            case TileType.Push_Player_Back: {
                    return PushPlayerBack;
                }
			case TileType.Start: {
					return StartTile;
				}
			case TileType.Goal: {
					return WinTile;
				}
            case TileType.Hole: {
                    return Hole;
                }
            case TileType.Push_Player_N: {
                    return Push_Player_N;
                }
            case TileType.Push_Player_S: {
                    return Push_Player_S;
                }
            case TileType.Push_Player_E: {
                    return Push_Player_E;
                }
            case TileType.Push_Player_W: {
                    return Push_Player_W;
                }
            case TileType.Set_Direction_N: {
                    return Set_Direction_N;
                }
            case TileType.Set_Direction_S: {
                    return Set_Direction_S;
                }
            case TileType.Set_Direction_E: {
                    return Set_Direction_E;
                }
            case TileType.Set_Direction_W: {
                    return Set_Direction_W;
                }
            case TileType.Enemy_FacingEast: {
					return Enemy_FacingEast;
				}
			case TileType.Enemy_FacingWest: {
					return Enemy_FacingWest;
				}
			case TileType.Enemy_FacingNorth: {
					return Enemy_FacingNorth;
				}
			case TileType.Enemy_FacingSouth: {
					return Enemy_FacingSouth;
				}
			// Reached only by Blank among the current members.
			default: {
					return Empty;
				}

		}
    }
}
