using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UmSolver
{
    public delegate void onSovleFinish(Board result);

    PriorityQueue<Board> queue;
    List<Board> explored;
    List<Vector2> directions = new List<Vector2>();

    public UmSolver()
    {
    }

    /// <summary>
    /// Starts the search as a coroutine on the given behaviour. The listener gets the first goal
    /// board found, or null when the search runs out of boards.
    /// </summary>
    public void sovle(MonoBehaviour monoBehaviour, Board board, onSovleFinish listener)
    {
        monoBehaviour.StartCoroutine(sovle(board, listener));
    }

    IEnumerator sovle(Board board, onSovleFinish listener)
    {
        // Yields once first, so the search starts on a later frame and this call returns to the
        // caller right away.
        yield return 0;
        queue = new PriorityQueue<Board>();
        explored = new List<Board>();

        directions.Add(Vector2Imp.Right);
        directions.Add(Vector2Imp.Left);
        directions.Add(Vector2Imp.Up);
        directions.Add(Vector2Imp.Down);

        var addition = new List<Vector2>();
        foreach (var direction in directions)
        {
            // This adds shifts of 2 up to length-1 cells in each direction. For length 6 that is
            // multiples 2..5, so 4 unit moves plus 16 longer moves gives 20.
            for (int i = 0; i < board.length - 2; i++)
            {
                addition.Add(direction * (i + 2));
            }
        }
        directions.AddRange(addition);

        queue.Push(board);               // start building the search tree with the root being the initial board.
        bool success = false;
        int count = 0;
        while (!queue.Empty())
        {
            count++;
            Board temp = queue.Top(); //take out a board to inspect.
            queue.Pop(); //remove it from the queue.
            if (temp.isGoal()) //alert, and exit from here if goal is achieved
            {
                if (listener != null)
                {
                    listener(temp);
                }
                success = true;
                break;
            }

            possibleMoves(temp);

            // Gives the frame back every 100 expanded boards so a long search does not freeze the
            // game.
            if (count % 100 == 0)
            {
                yield return 0;
            }
        }
        if(!success && listener != null)
        {
            listener.Invoke(null);
        }
    }

    void possibleMoves(Board b) //takes out all possible boards from Board b
    {
        foreach (var block in b.blocks)
        {
            foreach (var direction in directions)
            {
                if (b.canMove(block, direction))
                {
                    move(b, block, direction);   //one move from current board b with one particular block in direction d
                }
            }
        }
    }


    void addtoQueue(Board board)
    {
        queue.Push(board); //insert the board in the queue.
    }

    //no return type, backtrack using parent
    void move(Board parent, Block block, Vector2 move)
    {
        Board current = parent.clone();
        var currentBlock = current.blocks.Find(x => x.ID == block.ID);
        current.move(currentBlock, move);

        // Contains uses Board.Equals, which compares only the cell grid. A layout reached by a
        // second path is therefore never queued twice.
        if (!explored.Contains(current))
        {
            // The parent link lets the goal board be walked back to the root to recover the move
            // sequence.
            current.parent = parent;
            addtoQueue(current);
            explored.Add(current);
        }
    }
}
