/*
 * Turns an enemy tile into a walking piece backed by a Robot whose facing comes from the tile
 * type. Each MoveForward steps one cell ahead when the caller's test allows, or turns around in
 * place. Die and Reset only flip isDead and hide or show the sprite, so a dead enemy stays in
 * Controller's list and returns on reset.
 */
using System;
using UnityEngine;

    public class Enemy {
        public TileType tileType { get; private set; }
        
        private Robot robot;
        public RectTransform rt;

        public Enemy(TileType tileType, int xPos, int yPos, Func<TileType, IntVector2, RectTransform> createObjFunc) {
            this.tileType = tileType;

            RotationStep direction;
            // Any tile type other than the East, West and North enemy tiles faces South.
            switch (tileType) {
                case TileType.Enemy_FacingEast:
                    direction = Robot.East;
                    break;
                case TileType.Enemy_FacingWest:
                    direction = Robot.West;
                    break;
                case TileType.Enemy_FacingNorth:
                    direction = Robot.North;
                    break;
                default:
                    direction = Robot.South;
                    break;
            }

            var position = new IntVector2(xPos, yPos);
            Debug.Log("Created Enemy at: " + xPos + "/" + yPos);

            rt = createObjFunc.Invoke(tileType, position);
            // The Robot turns the created object's first child, so that child carries the facing.
            robot = new Robot(position, direction, rt.GetChild(0));
        }

        public IntVector2 position {
            get {
                return robot.GetGridPosition();
            }
        }

        public void DestroyObj(){
            robot.DestroyObject();
        }

        public void MoveForward(Func<IntVector2, bool> IsClear) {
            IntVector2 newPos = robot.RelativePosition(Robot.forward);

            // An enemy either moves or turns in one step, never both.
            if (IsClear.Invoke(newPos))
                robot.SetGridPosition(newPos);
            else
                robot.TurnAround();
        }

        public void Reset() {
            robot.Reset();
            isDead = false;
            robot.SetSpriteHidden(false);
        }

        public void Die() {
            isDead = true;
            robot.SetSpriteHidden(true);
        }

        public bool isDead { get; private set; }
    }
