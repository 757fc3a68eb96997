public enum TileType {
    /// <summary>
    /// Levels store tiles by numeric value and Next/Previous step through this order, so append new
    /// types only, and update the wrap in Next and Previous when doing so.
    /// </summary>
    Blank, Wall, StateChangeRed, StateChangeBlue, StateChangeYellow, StateChangeGreen, Start, Goal,
	//Added Hole
	Hole, 
    //Added Back Push Player
    Push_Player_Back, Push_Player_N, Push_Player_S, Push_Player_E, Push_Player_W, 
    //Added Change Direction
    Set_Direction_N, Set_Direction_S, Set_Direction_E, Set_Direction_W, Enemy_FacingNorth, Enemy_FacingSouth, Enemy_FacingEast, Enemy_FacingWest

}
