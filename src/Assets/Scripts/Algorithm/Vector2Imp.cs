/*
 * Names grid steps: Right and Left change y, Up and Down change x.
 */
using UnityEngine;

public class Vector2Imp
{
    public static Vector2 Right = Vector2.up;
    public static Vector2 Left = Vector2.down;
    public static Vector2 Up = Vector2.left;
    public static Vector2 Down = Vector2.right;
}
