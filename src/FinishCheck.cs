/// <summary>
/// Decides whether the puzzle grid, indexed [column, row], is solved and in which of four orders.
/// Each check walks the cells in its own order, counting up from 1. It fails on the first empty
/// cell or the first block whose number differs from the count, except at the final cell, where
/// anything is allowed as the empty slot. CheckIfFinished tries the patterns in a fixed order and
/// returns the first match, or None.
/// </summary>
public class FinishCheck
{
    private LevelManager levelManager;

    public FinishCheck(LevelManager levelManager)
    {
        this.levelManager = levelManager;
    }

    /// <summary>
    /// The order sets the result when several patterns match. On a 1-row grid standard, snake and
    /// bottom-up all match, and standard comes first.
    /// </summary>
    public FinishType CheckIfFinished()
    {
        if (CheckStandardFinish())
        {
            return FinishType.Standard;
        }
        if (CheckSnakeFinish())
        {
            return FinishType.Snake;
        }
        if (CheckMirroredFinish())
        {
            return FinishType.Mirror;
        }
        if (CheckBottomTop())
        {
            return FinishType.BottomUp;
        }

        return FinishType.None;
    }

    /// <summary>
    /// Walks the rows from the highest index down, each row left to right, so row rows - 1 must
    /// hold 1 to columns.
    /// </summary>
    private bool CheckBottomTop()
    {
        int idx = 0;
        for (int j = levelManager.rows - 1; j >= 0; j--)
        {
            for (int i = 0; i < levelManager.columns; i++)
            {
                idx++;

                var block = levelManager.grid[i, j];
                if (block == null || block.number != idx)
                {
                    if (idx != levelManager.rows * levelManager.columns)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Walks the rows from index 0 up, each row from the last column to the first.
    /// </summary>
    private bool CheckMirroredFinish()
    {
        int idx = 0;
        for (int j = 0; j < levelManager.rows; j++)
        {
            for (int i = levelManager.columns - 1; i >= 0; i--)
            {
                idx++;

                var block = levelManager.grid[i, j];
                if (block == null || block.number != idx)
                {
                    if (idx != levelManager.rows * levelManager.columns)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Alternates direction per row: with 3 columns, row 0 holds 1, 2, 3 and row 1 holds 6, 5, 4
    /// reading from column 0.
    /// </summary>
    private bool CheckSnakeFinish()
    {
        int idx = 0;
        int dir = 1;
        int i = 0;
        for (int j = 0; j < levelManager.rows; j++)
        {
            while (dir == 1 ? i < levelManager.columns : i >= 0)
            {
                idx++;

                var block = levelManager.grid[i, j];
                if (block == null || block.number != idx)
                {
                    if (idx != levelManager.rows * levelManager.columns)
                    {
                        return false;
                    }
                }

                i += dir;
            }
            // After a row, i has run one past the edge, so stepping back by the new direction puts
            // it on the edge column again, for example from 3 to 2 or from -1 to 0.
            dir = -dir;
            i += dir;
        }
        return true;
    }

    private bool CheckStandardFinish()
    {
        int idx = 0;
        for (int j = 0; j < levelManager.rows; j++)
        {
            for (int i = 0; i < levelManager.columns; i++)
            {
                idx++;

                var block = levelManager.grid[i, j];
                if (block == null || block.number != idx)
                {
                    if (idx != levelManager.rows * levelManager.columns)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }
}
