/*
 * Runs the puzzle: builds a level's board as UI tiles, enemies and a robot, then plays the queued
 * flags back in a coroutine. The robot's current color state maps each flag to commands, and each
 * command moves, turns, jumps, fires or explodes the robot, then applies the effect of its tile.
 * After each flag the living enemies step once, and overlap with the robot ends the run. A win
 * loads the next level; any other end shows the angry animation and resets the board. Update eases
 * pieces toward their cells and rescales cells every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Controller : MonoBehaviour {
    [SerializeField] RectTransform player;
    [SerializeField] Transform rotationRoot;
    [SerializeField] Animator flagRobot;
    [SerializeField] GameObject tilePrefab, enemyPrefab;
    [SerializeField] RectTransform gridParent, enemyParent;
    [SerializeField] History history;
    [SerializeField] GameObject bazookaRocket;
    [SerializeField] Sprite destroyedSprite;
    [SerializeField] GameObject explosionPrefab;

    int boardWidth, boardHeight;
    RectTransform[,] tileObjects;
    /// <summary>
    /// Walls blown up by the bazooka; a marked cell reads as Blank until ResetLevel restores the
    /// wall.
    /// </summary>
    bool[,] destroyed;
    Level currentLevel;
    Robot robot;
    Vector2 offset;
    IntVector2 startPosition;
    /// <summary>
    /// stuck ends playback after a fall or explosion; won is set only by the Goal tile.
    /// </summary>
    bool stuck, won;
    State redState, blueState, yellowState, greenState, currentState;
    int currentLevelIDX;
    /// <summary>
    /// Counts of commands and flags still to run in the current playback; the Goal tile wins only
    /// when both are zero, that is on the last command of the last flag.
    /// </summary>
    private int commandsLeft;
    private int flagsLeft;

    List<Enemy> enemies;

    /// <summary>
    /// Handle to the running PlayBack coroutine and the rocket it may have in flight, kept so a new
    /// run or a level change can stop them.
    /// </summary>
    Coroutine existingFlagSet;
    GameObject rocket;

    /// <summary>
    /// Cells fit the board into the full screen width and 70% of its height, and minSize keeps them
    /// square. Example: a 1920x1080 screen and an 8x6 board give xSize 240 and ySize 126, so cells
    /// are 126 units.
    /// </summary>
    float xSize => (float) Screen.width / boardWidth;
    float ySize => Screen.height * 0.7f / boardHeight;
    float minSize => Mathf.Min(xSize, ySize);

    void Start() {
        currentLevelIDX = 0;
        Play(LevelOrder.GetLevel(0));
    }

    /// <summary>
    /// Clears the queued flags and stops the playback first so the previous level's flags are not
    /// run on the new board.
    /// </summary>
    void PlayNextLevel(){
        FindObjectOfType<CommandReceiver>().SilentReset();
        if(existingFlagSet != null) {
            StopCoroutine(existingFlagSet);
            if (rocket) Destroy(rocket);
        }
        currentLevelIDX++;
        Play(LevelOrder.GetLevel(currentLevelIDX));
    }

    void Update() {
        if(Input.GetKeyDown(KeyCode.Escape)) {
            SceneManager.LoadScene("MainMenu");
        }

        // Right arrow skips to the next level.
        if(Input.GetKeyDown(KeyCode.RightArrow)) {
            PlayNextLevel();
        }
        
        // Nothing is laid out before the first Play creates the robot.
        if (robot == null)
            return;

        // offset stays zero, so grid cell (0,0) sits at the anchor origin.
        offset = Vector2.zero;

        // A Lerp factor of deltaTime*10 closes a fraction of the remaining gap each frame, about a
        // sixth at 60 fps, so the player eases into its cell; tiles below are snapped instead.
        player.anchoredPosition = Vector2.Lerp(player.anchoredPosition, GetPlayerWorldPosition(), Time.deltaTime * 10);
        player.sizeDelta = new Vector2(minSize, minSize);

        foreach (var enemy in enemies) {
            enemy.rt.anchoredPosition = Vector2.Lerp(enemy.rt.anchoredPosition, GetWorldPosition(enemy.position), Time.deltaTime * 10);
            enemy.rt.sizeDelta = new Vector2(minSize, minSize);
        }

        for(int xx = 0; xx < boardWidth; xx++) {
            for(int yy = 0; yy < boardHeight; yy++) {
                RectTransform rt = tileObjects[xx, yy];

                rt.anchoredPosition = GetWorldPosition(new IntVector2(xx, yy));
                rt.sizeDelta = new Vector2(minSize, minSize);
            }
        }
    }

    Vector2 GetWorldPosition(IntVector2 position) {
        // Rows grow downward on screen because y is negated: with minSize 100, cell (2,3) maps to
        // (200, -300).
        return offset + new Vector2(position.x * minSize, position.y * -minSize);
    }

    Vector2 GetPlayerWorldPosition() {
        // Returns zero for an empty board instead of placing the robot.
        if (boardWidth == 0 || boardHeight == 0)
            return Vector2.zero;
        
        return GetWorldPosition(robot.GetGridPosition());
    }

    /// <summary>
    /// Resets the level and plays the flags back.
    /// </summary>
    /// <param name="flagSet">Set of flags to apply with command sets.</param>
    public void ApplyFlagSet(List<Flag> flagSet) {
        // Only one playback runs at a time. A new run stops the old coroutine and removes its rocket
        // if one is in flight, and PlayBack resets the board before starting.
        if(existingFlagSet != null) {
            StopCoroutine(existingFlagSet);
            if (rocket) Destroy(rocket);
        }

        existingFlagSet = StartCoroutine(PlayBack(flagSet));
    }

    IEnumerator PlayBack(List<Flag> flagSet) {
        ResetLevel();
        // Snaps the player to its reset cell so it does not slide back from where the last run
        // ended.
        player.anchoredPosition = GetPlayerWorldPosition();

        currentState = blueState;
        stuck = false;
        won = false;

        int idx = 0;

        // flagsLeft drops before each flag runs, so it reads 0 while the final flag executes;
        // commandsLeft works the same within a flag. Example: with 3 flags, reaching the goal
        // during the second flag leaves flagsLeft at 1 and does not win.
        flagsLeft = flagSet.Count;

        foreach (var flag in flagSet) {
            flagsLeft--;

            // The highlight index follows flag order, the same order in which History received its
            // entries.
            history.Highlight(idx);
            idx++;

            PlayAnim(flag);
            // Lets the flag animation show before the robot acts.
            yield return new WaitForSeconds(0.4f);

            // The current state, swapped by color tiles, decides what this flag means.
            var commands = currentState.GetCommands(flag);
            commandsLeft = commands.Count;
            foreach (var command in commands) {
                    commandsLeft--;

                    switch (command) {
                        case CommandType.TurnLeft:
                            // Turning re-applies the effect of the tile the robot stands on, so a
                            // turn on a push or state tile triggers it again.
                            yield return robot.TurnLeft();
                            yield return ApplyTileEffect(TileTypeAtPosition(robot.GetGridPosition()));
                            break;
                        case CommandType.TurnRight:
                            yield return robot.TurnRight();
                            yield return ApplyTileEffect(TileTypeAtPosition(robot.GetGridPosition()));
                            break;
                        case CommandType.MoveForward:
                            yield return MoveTo(robot.RelativePosition(Robot.forward));
                            break;
                        case CommandType.Wave:
                            yield return robot.Wave();
                            break;
                        case CommandType.Jump:
                            robot.StartJumpAnimation();

                            // MoveTo checks only the landing cell, so whatever lies between is not
                            // tested.
                            var movePos = robot.RelativePosition(Robot.forwardJump);
                            yield return MoveTo(movePos);
                            break;
                        case CommandType.Fire:
                            yield return FireBazooka();
                            break;			
                        case CommandType.Explode:
				            // Waits a second before the robot blows up and playback ends.
				            yield return new WaitForSeconds(1f);

                            yield return ExplodePlayer();
                            break;
                        default:
                            break;
                    }

                    // A fall or explosion stops the rest of this flag's commands.
                    if (stuck)
                        break;			
        }
        // An enemy in the robot's cell once the flag finishes ends the run with an explosion.
        if (CheckEnemyPlayerOverlap()){
			yield return ExplodePlayer();
			break;
		}
        
        PlayIdleAnim();
        yield return new WaitForSeconds(0.5f);


        // Enemies move only after a flag that neither stopped nor won the run.
        if (stuck || won)
                break;


            if (enemies.Any(e => !e.isDead)) {
                foreach (var enemy in enemies.Where(e => !e.isDead)) {
                    // Enemies step only into Blank cells; walls, holes, special tiles and
                    // off-board cells, which read as Wall, make them turn around. Blown-up walls
                    // read as Blank and are open to them.
                    enemy.MoveForward(
                        pos => TileTypeAtPosition(pos) == TileType.Blank
                    );
                }
                // All enemies step at once, then after one second any enemy now in the robot's
                // cell explodes it.
                yield return new WaitForSeconds(1f);
                if (CheckEnemyPlayerOverlap()){
                    yield return ExplodePlayer();
                    break;
                }
            }
        }

        // Reached after a win, after the robot got stuck, or when the flags simply run out; only a
        // win advances.
        if (won) {
            PlayWinAnim();
            // Waits for the whole win jingle before loading the next level.
            yield return AudioHandeler.PlayJINGLE(AudioHandeler.JINGLE.Win); 
            PlayNextLevel();

            PlayIdleAnim();
            yield break;
        }

        // Any run that ends without a win lands here, including one that just runs out of flags.
        PlayAngryAnim();

        AudioHandeler.PlaySFX(AudioHandeler.SFX.ANGRY); 

        yield return new WaitForSeconds(1.5f);
        history.ClearHighlights();

        PlayIdleAnim();

        // Puts the board back in its starting layout, ready for the next run.
        ResetLevel();
    }

    IEnumerator ExplodePlayer(){
		// Setting stuck stops both the command loop and the flag loop in PlayBack.
		stuck = true;
		yield return robot.PlayExplodeAnim();
    }

    bool CheckEnemyPlayerOverlap() {
        return IsEnemyAt(robot.GetGridPosition());
    }
    
    bool IsEnemyAt(IntVector2 position) {
        foreach (var enemy in enemies) {
            // Dead enemies are ignored, so a destroyed enemy's cell counts as free.
            if (!enemy.isDead && enemy.position == position)
                return true;
        }
        return false;
    }

    void ResetLevel() {
        robot.Reset();
        foreach (Enemy enemy in enemies) {
            enemy.Reset();
        }

        currentState = blueState;
        robot.SetColor(Color.blue);

        // Only walls get marked destroyed, so each marked cell gets the Wall sprite back.
        for (int x = 0; x < destroyed.GetLength(0); x++) {
            for (int y = 0; y < destroyed.GetLength(1); y++) {
                if (destroyed[x, y]) {
                    destroyed[x, y] = false;
                    tileObjects[x, y].GetComponent<Image>().sprite = TextureRegister.GetSprite(TileType.Wall);
                }
            }
        }
    }

    public IEnumerator FireBazooka() {
        // distance counts cells to the impact point and sets the flight time at 0.1 s per cell: a
        // wall three cells ahead gives distance 3 and a 0.3 s flight. The search starts at the
        // cell in front, so an enemy there is hit at distance 1.
        int distance = 1;
        var offset = Robot.forward;
        var position = robot.RelativePosition(offset);

        //If first in-front space is wall, bazooka does nothing
        if (TileTypeAtPosition(position) == TileType.Wall)
            yield break;

        //If space is now a wall, then the projectile has hit the wall
        //If space is an enemy, the projectile hits the enemy
        //Breaks out of loop and decides what thing was hit
        while (TileTypeAtPosition(position) != TileType.Wall && !IsEnemyAt(position)) {
            distance++;
            offset += Robot.forward;
            position = robot.RelativePosition(offset);
        }                

        yield return AnimateProjectile(robot.GetGridPosition(), position, distance * 0.1f);

        // Off-board cells read as Wall, so the scan can stop past the edge; the rocket flies there
        // but nothing is hit.
        if (OutsideLevel(position))
            yield break;

        if (IsEnemyAt(position)) {
            // Kills the first living enemy in the cell; any others there stay alive.
            Enemy enemy = enemies.First(e => !e.isDead && e.position == position);
            enemy.Die();
        }
        else {
            // Otherwise the scan stopped on an in-bounds wall, which becomes passable until
            // ResetLevel.
            destroyed[position.x, position.y] = true;
            tileObjects[position.x, position.y].GetComponent<Image>().sprite = destroyedSprite;
        }

        yield return StartCoroutine(Explode(position));
    }

    IEnumerator AnimateProjectile(IntVector2 from, IntVector2 to, float duration) {
        Vector2 worldFrom = GetWorldPosition(from);
        Vector2 worldTo = GetWorldPosition(to);

        // Kept in the field so a stopped playback can remove it.
        rocket = Instantiate(bazookaRocket, enemyParent);
        var rocketTransform = rocket.GetComponent<RectTransform>();

        rocket.transform.localScale = Vector3.one;
        SetZTo0(rocket.transform);

        rocketTransform.sizeDelta = new Vector2(minSize, minSize);

        float time = 0;
        while (time < duration) {
            // Squaring the time ratio makes the rocket accelerate: at half the time it has covered
            // a quarter of the distance.
            var progress = Mathf.Pow(time / duration, 2);
            rocketTransform.anchoredPosition = Vector2.Lerp(worldFrom, worldTo, progress);
            yield return null;
            time += Time.deltaTime;
        }

        Destroy(rocket);
    }

    void PlayWinAnim(){
        flagRobot.Play("Win");
    }

    void PlayAnim(Flag flag) {
        switch (flag) {
            case Flag.Left:
                flagRobot.Play("Flag_Left");
                break;
            case Flag.Right:
                flagRobot.Play("Flag_Right");
                break;
            case Flag.LeftUp:
                flagRobot.Play("Flag_Left_Up");
                break;
            case Flag.RightUp:
                flagRobot.Play("Flag_Right_Up");
                break;
        }
    }

    void PlayIdleAnim(){
        flagRobot.Play("Idle");
    }

    void PlayAngryAnim(){
        flagRobot.Play("ANGRY");
    }

    IEnumerator MoveTo(IntVector2 newPos) {
        // Walls and off-board cells block the move; the robot stays put, plays the hit sound and
        // spends the same 0.6 s.
        var tile = TileTypeAtPosition(newPos);
        if (tile != TileType.Wall) {
            robot.SetGridPosition(newPos);
            yield return new WaitForSeconds(0.6f);
            // Tile effects run after arriving; push tiles call MoveTo again, so a chain of push
            // tiles carries the robot on until it reaches another tile or a wall.
            yield return ApplyTileEffect(tile);
        }
        else {
            AudioHandeler.PlaySFX(AudioHandeler.SFX.HitWall); 
            yield return new WaitForSeconds(0.6f);
        }
    }

    IEnumerator ApplyTileEffect(TileType tile) {
        switch (tile) {
            case TileType.StateChangeRed:
                currentState = redState;
                robot.SetColor(Color.red);
                break;
            case TileType.StateChangeBlue:
                currentState = blueState;
                robot.SetColor(Color.blue);
                break;
            case TileType.StateChangeGreen:
                currentState = greenState;
                robot.SetColor(Color.green);
                break;
            case TileType.StateChangeYellow:
                currentState = yellowState;
                robot.SetColor(Color.yellow);
                break;
            case TileType.Hole:
                stuck = true;
                yield return robot.Fall();
                break;
            case TileType.Goal:
                // Stepping on the goal before the final command of the final flag does nothing.
                if (flagsLeft == 0 && commandsLeft == 0)
                    won = true;
                break;
            case TileType.Push_Player_Back:
                yield return MoveTo(robot.RelativePosition(-Robot.forward));
                break;
            case TileType.Push_Player_N:
                // North is y-1 because rows grow downward on screen.
                yield return MoveTo(robot.GetGridPosition() + new IntVector2(0, -1));
                break;
            case TileType.Push_Player_S:
                yield return MoveTo(robot.GetGridPosition() + new IntVector2(0, 1));
                break;
            case TileType.Push_Player_E:
                yield return MoveTo(robot.GetGridPosition() + new IntVector2(1, 0));
                break;
            case TileType.Push_Player_W:
                yield return MoveTo(robot.GetGridPosition() + new IntVector2(-1, 0));
                break;
            case TileType.Set_Direction_N:
                yield return TurnTo(Robot.North);
                break;
            case TileType.Set_Direction_S:
                yield return TurnTo(Robot.South);
                break;
            case TileType.Set_Direction_E:
                yield return TurnTo(Robot.East);
                break;
            case TileType.Set_Direction_W:
                yield return TurnTo(Robot.West);
                break;
        }
    }

    IEnumerator TurnTo(RotationStep rotation) {
        // Waits a second, then sets the facing at once.
        yield return new WaitForSeconds(1);
        robot.SetRotation(rotation);
    }

    IEnumerator Explode(IntVector2 gridPosition) {
        Debug.Log("Explodes");

        GameObject explosion = Instantiate(explosionPrefab, enemyParent); RectTransform rt = explosion.GetComponent<RectTransform>();
        rt.transform.localScale = Vector3.one;
        SetZTo0(rt.transform); rt.sizeDelta = new Vector2(minSize, minSize);

        rt.anchoredPosition = GetWorldPosition(gridPosition);
        yield return new WaitForSeconds(.5f);

        Destroy(explosion);
    }


    TileType TileTypeAtPosition(IntVector2 pos) {
        // Off-board cells read as Wall, so board edges stop the robot, rockets and enemies alike.
        if (OutsideLevel(pos))
            return TileType.Wall;
        // A destroyed wall reads as Blank, letting the robot and enemies pass.
        if (destroyed[pos.x, pos.y])
            return TileType.Blank;
        return currentLevel[pos.x, pos.y];
    }

    bool OutsideLevel(IntVector2 pos) {
        return pos.x < 0 || pos.x >= boardWidth || pos.y < 0 || pos.y >= boardHeight;
    }

    /// <summary>
    /// Bounds are inclusive: Clamp(7, 0, 5) returns 5 and Clamp(-2, 0, 5) returns 0.
    /// </summary>
    int Clamp(int val, int min, int max) {
        if (val < min) return min;
        if (val > max) return max;
        return val;
    }

    IntVector2 Clamp(IntVector2 val, IntVector2 min, IntVector2 max) {
        return new IntVector2(Clamp(val.x, min.x, max.x), Clamp(val.y, min.y, max.y));
    }

    public void Play(Level level) {
        // Picks the song by level index modulo the six MX values: level 7 plays value 1,
        // LonesomeAltinator, and levels 0 and 6 share HappyCamshaft.
        var songs = Enum.GetValues(typeof(AudioHandeler.MX)).Cast<AudioHandeler.MX>().ToList();
        var nextSong = currentLevelIDX % songs.Count();
        AudioHandeler.PlayMX(songs[nextSong]);

        if (enemies != null) {
            // The previous level's enemy objects are destroyed before new ones are made.
            foreach (var obj in enemies) {
                obj.DestroyObj();
            }
        }

        currentLevel = level.Copy();
        // The board size comes first, so the enemies are sized and placed for this level's cells.
        boardHeight = currentLevel.height;
        boardWidth = currentLevel.width;

        // Each enemy's screen object is built by CreateEnemyObj.
        enemies = currentLevel.DetachEnemies(CreateEnemyObj);

        // The robot faces South unless the level says Up, Right or Left.
        RotationStep rotation = Robot.South;
        switch (currentLevel.startDirection) {
            case Level.StartDirection.Up:
                rotation = Robot.North;
                break;
            case Level.StartDirection.Right:
                rotation = Robot.East;
                break;
            case Level.StartDirection.Left:
                rotation = Robot.West;
                break;
        }

        robot = new Robot(currentLevel.startPosition, rotation, rotationRoot);
        redState = currentLevel.redState;
        blueState = currentLevel.blueState;
        yellowState = currentLevel.yellowState;
        greenState = currentLevel.greenState;

        // Matches ResetLevel: every run starts in the blue state.
        robot.SetColor(Color.blue);

        // Old tile objects are destroyed and both grids are rebuilt at the new size, with every
        // destroyed flag starting false.
        if(tileObjects != null) {
            foreach(var obj in tileObjects) {
                Destroy(obj.gameObject);
            }
        }

        tileObjects = new RectTransform[boardWidth, boardHeight];
        destroyed = new bool[boardWidth, boardHeight];

        for (int x = 0; x < boardWidth; x++) {
            for (int y = 0; y < boardHeight; y++) {
                RectTransform rt = Instantiate(tilePrefab, gridParent).GetComponent<RectTransform>();
                rt.transform.localScale = Vector3.one;
                SetZTo0(rt.transform);

                // Each tile is named after its coordinates.
                rt.name = new IntVector2(x, y).ToString();

                rt.GetComponent<Image>().sprite = TextureRegister.GetSprite(currentLevel[x, y]);

                tileObjects[x, y] = rt;
            }
        }

        player.anchoredPosition = GetPlayerWorldPosition();
        player.sizeDelta = new Vector2(minSize, minSize);
    }

    /// <summary>
    /// Builds an enemy's UI object under enemyParent with the sprite for its tile type, sized and
    /// placed for its cell.
    /// </summary>
    RectTransform CreateEnemyObj(TileType tileType, IntVector2 position) {
        RectTransform rt = Instantiate(enemyPrefab, enemyParent).GetComponent<RectTransform>();
        rt.transform.localScale = Vector3.one;
        SetZTo0(rt.transform);

        rt.name = "ENEMY";
        rt.GetComponentInChildren<Image>().sprite = TextureRegister.GetSprite(tileType);

        rt.sizeDelta = new Vector2(minSize, minSize);
        rt.anchoredPosition = GetWorldPosition(position);
        return rt;
    }

    private void SetZTo0(Transform transform) {
        // Zeroes only the world z so instantiated UI pieces lie in the canvas plane, keeping x and
        // y.
        var position = transform.position;
        position.z = 0;
        transform.position = position;
    }
}
