using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the board for the chosen size, shuffles it or resumes the saved game, counts moves and
/// time, and runs the finish.
/// </summary>
public class LevelManager : MonoBehaviour
{
    public static LevelManager instance;

    public LevelSize levelSize;
    public GameObject blockPrefab;
    public FinishedMenu finishedMenu;
    public Color[] rowColors;
    public float spacing = 1.1f;
    public float blockSize = 0.1f;
    public int shuffleMoves = 100;

    public int columns;
    public int rows;
    public Block[,] grid;
    public bool shuffled;
    public bool finished;
    public int moves;
    public float time;

    /// <summary>
    /// Indexed by number; entry 0 stays empty.
    /// </summary>
    private Block[] blocks;
    private List<LevelSave.Cell> registeredMoves = new List<LevelSave.Cell>();
    private FinishCheck finishCheck;

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        // Small, Medium and Big are 3, 4 and 5 cells a side.
        columns = 3 + (int)levelSize;
        rows = columns;
        grid = new Block[columns, rows];
        blocks = new Block[columns * rows];
        finishCheck = new FinishCheck(this);

        for (int y = 0; y < rows; y++)
        {
            for (int x = 0; x < columns; x++)
            {
                // The last cell, bottom right, is the gap.
                if (x == columns - 1 && y == rows - 1)
                {
                    break;
                }

                GameObject holder = Instantiate(blockPrefab);
                holder.transform.parent = transform;
                holder.transform.position = GetGridPosition(x, y);
                holder.SetActive(true);

                Block block = holder.GetComponentsInChildren<Block>()[0];
                block.number = y * columns + x + 1;
                block.color = rowColors[y % rowColors.Length];
                block.blockSize = blockSize;
                block.startGridX = x;
                block.startGridY = y;
                block.gridX = x;
                block.gridY = y;
                block.MakeNumber();

                grid[x, y] = block;
                blocks[block.number] = block;
            }
        }

        AdHandler.instance.ShowBanner();
        StartCoroutine(PrepareLevel());
    }

    // Update is called once per frame
    private void Update()
    {
        // Delta time, so a paused game (time scale 0) stops the clock.
        if (shuffled && !finished)
        {
            time += Time.deltaTime;
        }
    }

    /// <summary>
    /// Waits a frame so the blocks have started, then resumes the saved game of this size or
    /// shuffles, one random move a frame. Taps wait for shuffled.
    /// </summary>
    private IEnumerator PrepareLevel()
    {
        yield return null;

        LevelSave save = LoadLevel();
        if (save != null)
        {
            Resume(save);
        }
        else
        {
            int done = 0;
            while (done < shuffleMoves)
            {
                // A block next to the gap that is not still sliding is found in a few tries.
                for (int i = 0; i < columns * rows; i++)
                {
                    Block block = grid[Random.Range(0, columns), Random.Range(0, rows)];
                    if (block != null && block.Shuffle())
                    {
                        done++;
                        break;
                    }
                }
                yield return null;
            }

            foreach (Block block in blocks)
            {
                if (block != null)
                {
                    block.shuffledGridX = block.gridX;
                    block.shuffledGridY = block.gridY;
                }
            }
        }

        // Lets the last slide end before the first tap.
        yield return new WaitForSeconds(0.35f);
        shuffled = true;
    }

    /// <summary>
    /// Puts the blocks on their shuffled cells and replays the registered moves.
    /// </summary>
    private void Resume(LevelSave save)
    {
        grid = new Block[columns, rows];
        foreach (LevelSave.BlockCell cell in save.blocks)
        {
            Block block = blocks[cell.number];
            block.gridX = cell.x;
            block.gridY = cell.y;
            block.shuffledGridX = cell.x;
            block.shuffledGridY = cell.y;
            block.transform.parent.position = GetGridPosition(cell.x, cell.y);
            grid[cell.x, cell.y] = block;
        }

        foreach (LevelSave.Cell move in save.registeredMoves)
        {
            grid[move.x, move.y].ReplayMove();
            registeredMoves.Add(move);
        }

        moves = save.moves;
        time = save.time;
    }

    private LevelSave LoadLevel()
    {
        string local = PlayerPrefs.GetString(GetSaveName(), string.Empty);
        LevelSave save = local.Length > 0 ? LevelSave.LoadFromString(local) : CloudOnceHandler.instance.cloudLevelSave;

        if (save != null && save.size == levelSize)
        {
            return save;
        }
        return null;
    }

    /// <summary>
    /// Keeps the game in progress locally and in the cloud. There is nothing to resume before
    /// the shuffle ends or once the board is solved.
    /// </summary>
    public void SaveLevel()
    {
        if (!shuffled || finished)
        {
            return;
        }

        LevelSave save = new LevelSave();
        save.size = levelSize;
        save.moves = moves;
        save.time = time;
        save.registeredMoves.AddRange(registeredMoves);
        foreach (Block block in blocks)
        {
            if (block != null)
            {
                save.blocks.Add(new LevelSave.BlockCell { number = block.number, x = block.shuffledGridX, y = block.shuffledGridY });
            }
        }

        PlayerPrefs.SetString(GetSaveName(), save.SaveToString());
        PlayerPrefs.Save();
        CloudOnceHandler.instance.SaveToCloud(save);
    }

    /// <summary>
    /// Keeps the cell a block moved from, in order, for the save and the replay.
    /// </summary>
    public void RegisterMove(int x, int y)
    {
        registeredMoves.Add(new LevelSave.Cell { x = x, y = y });
    }

    public void CheckIfFinished()
    {
        if (finishCheck.CheckIfFinished() == FinishType.None)
        {
            return;
        }

        finished = true;

        // Fewer moves is better; -1 means no score yet.
        string topScoreName = GetTopScoreName(levelSize);
        int topScore = PlayerPrefs.GetInt(topScoreName, -1);
        if (topScore == -1 || moves < topScore)
        {
            PlayerPrefs.SetInt(topScoreName, moves);
        }
        PlayerPrefs.SetInt(levelSize.ToString().ToLower() + "_completed", 1);

        PlayerPrefs.DeleteKey(GetSaveName());
        PlayerPrefs.Save();
        CloudOnceHandler.instance.SaveToCloud(null);
        CloudOnceHandler.instance.UpdateCloudData();

        StartCoroutine(PlayWinSounds());

        finishedMenu.moves = moves;
        finishedMenu.time = time;
        MenuManager.instance.OpenMenu(finishedMenu.gameObject);

        AdHandler.instance.ShowDefaultAd();
    }

    /// <summary>
    /// Plays the win sound on each block in order, its pitch rising from the first to the last.
    /// </summary>
    private IEnumerator PlayWinSounds()
    {
        int last = columns * rows - 1;
        for (int number = 1; number <= last; number++)
        {
            blocks[number].GetComponent<BlockSounds>().PlayWinSound((number - 1) / (float)(last - 1));
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// A cell's centre: columns run rightwards and rows downwards, the board centred on the
    /// manager.
    /// </summary>
    public Vector3 GetGridPosition(int x, int y)
    {
        return transform.position + new Vector3((x - (columns - 1) / 2f) * spacing, ((rows - 1) / 2f - y) * spacing, 0);
    }

    public static string GetTopScoreName(LevelSize size)
    {
        return "top_" + size.ToString().ToLower();
    }

    private string GetSaveName()
    {
        return "last_game_" + levelSize.ToString().ToLower();
    }
}
