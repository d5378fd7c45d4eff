/*
 * Drives one numbered tile of a sliding puzzle that lives in LevelManager's grid. A click, or a
 * shuffle or replay call, tries the four neighbouring cells and moves the tile into the first
 * empty one. The grid and gridX/gridY are updated at once, and two coroutines then slide and tilt
 * the parent object. The moving flag blocks new clicks and shuffle steps until the slide ends, and
 * MakeNumber builds the tile's face from digit meshes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Block : MonoBehaviour {
    public Color color;
    public int number;
    public float blockSize;
    public int startGridX;
    public int startGridY;
    public int shuffledGridX;
    public int shuffledGridY;
    public int gridX;
    public int gridY;

    private bool moving;
    private BlockSounds blockSounds;

    // Use this for initialization
    void Start () {
        blockSounds = GetComponent<BlockSounds>();
        ColorOwnMesh();

        // The parent, not the tile itself, is scaled and moved, so the digit meshes added under
        // the tile keep their local layout.
        transform.parent.localScale = new Vector3(blockSize, blockSize, blockSize);
    }
	
	// Update is called once per frame
	void Update () {
	}

    public void OnMouseDown()
    {
        // A history of two or more entries means a menu is open over the puzzle, so clicks are
        // ignored.
        if (MenuManager.instance.navigationHistory.Count >= 2)
        {
            return;
        }

        if(LevelManager.instance.shuffled == false)
        {
            return;
        }

        if(moving != true && LevelManager.instance.finished != true)
        {
            // The old cell is captured before CheckMove overwrites gridX and gridY, because
            // RegisterMove needs the cell the tile came from.
            int oldX = gridX;
            int oldY = gridY;
            // The short-circuit order tries right, left, up and then down, and stops at the first
            // empty neighbour, so one click moves the tile at most once.
            if (CheckMove(1, 0) || CheckMove(-1, 0) || CheckMove(0, 1) || CheckMove(0, -1))
            {
                blockSounds.PlayMoveSound();
                LevelManager.instance.moves++;
                LevelManager.instance.RegisterMove(oldX, oldY);
                LevelManager.instance.CheckIfFinished();
            }
        }

    }

    /// <summary>
    /// Unlike OnMouseDown and Shuffle, this does not check the moving flag.
    /// </summary>
    public void ReplayMove()
    {
        if (CheckMove(1, 0) || CheckMove(-1, 0) || CheckMove(0, 1) || CheckMove(0, -1))
        {
        }
    }

    /*
     * Allows the shuffling of the puzzle.
     */
    public bool Shuffle()
    {
        if (moving != true)
        {
            if (CheckMove(1, 0) || CheckMove(-1, 0) || CheckMove(0, 1) || CheckMove(0, -1))
            {
                return true;
            }
        }
        return false;
    }

    private bool CheckMove(int ox, int oy)
    {
        // For example, a tile at (2,1) checked with (-1,0) targets (1,1).
        int targetX = gridX + ox;
        int targetY = gridY + oy;

        LevelManager lm = LevelManager.instance;

        //Check bounds
        if(targetX < 0 || targetX >= lm.columns || targetY < 0 || targetY >= lm.rows)
        {
            return false;
        }

        //Check to see if neighbor location is empty
        if (lm.grid[targetX, targetY] == null)
        {
            // Set before the grid swap, so input is locked out for the whole slide that starts
            // below.
            moving = true;

            //Update grid to new location
            lm.grid[targetX, targetY] = this;
            // The grid is updated at once, not when the animation ends, so CheckIfFinished and
            // later moves see the new layout immediately.
            lm.grid[gridX, gridY] = null;

            gridX = targetX;
            gridY = targetY;

            StartCoroutine(MoveBlock(ox, oy));
            return true;
        }

        return false;
    }

    private IEnumerator MoveBlock(int rx, int ry)
    {
        StartCoroutine(AnimateRotation(rx, ry));

        Vector3 targetPosition = LevelManager.instance.GetGridPosition(gridX, gridY);
        Vector3 startPosition = transform.parent.position;
        float transitionTime = 0.25f;
        float elapsedTime = 0f;

        while (elapsedTime < transitionTime)
        {
            elapsedTime += Time.deltaTime;
            float t = Mathf.Clamp01(elapsedTime / transitionTime);
            // SmoothStep eases in and out over 0.25 seconds, and z is held at 0.
            transform.parent.position = new Vector3(
                    Mathf.SmoothStep(startPosition.x, targetPosition.x, t),
                    Mathf.SmoothStep(startPosition.y, targetPosition.y, t), 0);

            yield return null;
        }

        // Snaps to the exact cell, because the last frame can stop short of t = 1 when deltaTime
        // leaves elapsed time just under the limit.
        transform.parent.position = targetPosition;
        moving = false;
    }

    private IEnumerator AnimateRotation(int rx, int ry)
    {
        float transitionTime = 0.35f;
        float elapsedTime = 0f;

        while (elapsedTime < transitionTime)
        {
            elapsedTime += Time.deltaTime;
            float t = Mathf.Clamp01(elapsedTime / transitionTime);
            // The sine goes from 0 up to 30 degrees at the halfway point and back to 0, so the
            // tile tilts toward its move and then settles.
            float rotation = Mathf.Sin(t * Mathf.PI) * 30;
            // A vertical move (ry) tilts the tile around its x axis and a horizontal move (rx)
            // around its y axis.
            transform.localEulerAngles = new Vector3((rotation * ry), (rotation * rx));
            yield return null;
        }
    }

    public void MakeNumber()
    {
        List<int> digits = GetDigits(number);

        float width = 0;
        List<MeshFilter> meshes = new List<MeshFilter>();
        // Total width is the sum of the digit widths plus one unit between each pair. For example,
        // two digits of width 4 give 4 + 1 + 4 = 9.
        for(int i = 0; i < digits.Count; i++)
        {
            if (i > 0){
                width += 1;
            }

            MeshFilter meshfilter = Instantiate(NumberModels.instance.numbers[digits[i]]);
            meshes.Add(meshfilter);
            width += meshfilter.mesh.bounds.size.x;
        }

        // Starts half the total width to the left, then advances half a digit, places the digit at
        // its centre, advances the other half plus the gap. With the 9-unit example the centres
        // fall at -2.5 and 2.5.
        float xOffset =  - width / 2.0f;
        for (int i = 0; i < digits.Count; i++)
        {
            MeshFilter meshfilter = meshes[i];
            xOffset += meshfilter.mesh.bounds.size.x / 2.0f;
            meshfilter.transform.parent = transform;
            meshfilter.transform.localPosition = new Vector3(xOffset, 0, -2.65f);
            meshfilter.transform.localRotation = Quaternion.identity;
            meshfilter.transform.localScale = new Vector3(1, 1, 3);
            xOffset += meshfilter.mesh.bounds.size.x / 2.0f;
            xOffset += 1;
        }
    }

    private List<int> GetDigits(int num)
    {
        List<int>result = new List<int>();
        // Collects digits least significant first, then reverses them, so 305 becomes [3,0,5].
        // Zero or a negative number gives an empty list and no digit meshes.
        while(num > 0)
        {
            result.Add(num % 10);
            num /= 10;
        }
        result.Reverse();
        return result;
    }

    private void ColorOwnMesh()
    {
        // The mesh property gives this tile its own mesh instance, so coloring it does not change
        // other tiles that share the same source mesh.
        Mesh mesh =  GetComponent<MeshFilter>().mesh;
        Color[] colors = new Color[mesh.vertexCount];

        for(int i = 0; i < colors.Length; i++)
        {
            colors[i] = this.color;
        }

        mesh.colors = colors;
    }
}
