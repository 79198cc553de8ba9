using Jalmeria.Map;
using UnityEngine;

/// <summary>
/// Test component that slides a sprite across the isometric map cell by cell once A is pressed.
/// Start turns the cell step into a screen-space direction and takes the sprite's sorting order
/// from its starting cell. Each frame, Update moves along that direction and, whenever a cell's
/// length has been covered, steps to the next cell, shifting vertically by the altitude change and
/// re-sorting. Nothing stops the movement once it has started.
/// </summary>
public class TestAnimMove : MonoBehaviour
{
    public LevelMap levelMap;
    public Vector2I startCellCoords;
    public Vector2I directionInCell;
    public float speed;

    private Vector2 direction;
    private SpriteRenderer spriteRenderer;
    private MapCell currentCell;
    private bool animate;
    public float distBeforeCellChange;
    private bool shiftedInAdvance;

    // Start is called before the first frame update
    void Start()
    {
        // Isometric projection of one cell step: for example, directionInCell (1, 0) becomes
        // (CELL_WIDTH/2, -CELL_HEIGHT/2), half a cell right and half a cell down.
        direction = new Vector2((directionInCell.x - directionInCell.y) * MapCell.CELL_WIDTH/2f, -(directionInCell.x + directionInCell.y) * MapCell.CELL_HEIGHT/2f);
        spriteRenderer = GetComponent<SpriteRenderer>();
        currentCell = levelMap.GetCell(startCellCoords);
        UpdateSpriteOrder();
    }

    // Update is called once per frame
    void Update()
    {
        if (animate)
        {
            // Movement is scaled by deltaTime, so speed is in cell steps per second whatever the
            // frame rate.
            Vector2 trans = direction * speed * Time.deltaTime;
            transform.Translate(trans);
            distBeforeCellChange -= trans.magnitude;
            if (!shiftedInAdvance && distBeforeCellChange < 0)
            {
                shiftedInAdvance = true;
                spriteRenderer.sortingOrder++;
            }
            // When the distance runs out, one full step length is added back, keeping any
            // overshoot so the cell changes stay in step with the distance moved.
            if (distBeforeCellChange < 0)
            {
                distBeforeCellChange += direction.magnitude;
                MapCell newCell = levelMap.GetCell(currentCell.I + directionInCell.x, currentCell.J + directionInCell.y);
                // The sprite moves up or down by the difference in altitude between the two cells,
                // so it follows the terrain height.
                transform.Translate(0f, newCell.Altitude - currentCell.Altitude, 0f);
                currentCell = newCell;
                UpdateSpriteOrder();
                shiftedInAdvance = false;
            }
        }
        
        else if (Input.GetKeyDown(KeyCode.A))
        {
            animate = true;
        }
    }

    private void UpdateSpriteOrder()
    {
        // Sprites on later cell lines get a higher sorting order and draw in front.
        spriteRenderer.sortingOrder = currentCell.GetCellLineIndex();
    }
}
