/*
 * Swaps the tiles of three parallax tilemaps and the ground tint whenever a checkpoint asks,
 * cycling through three preset sets. It also remembers where those tilemaps stood at the last
 * checkpoint. On death, BackToPosition zeroes the shared scroll factor and tweens all three layers
 * back together. It raises the factor to 1 once they arrive. BackGroundControl reads that static
 * factor to move the layers each frame.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using DG.Tweening;

public class BackGroundManager : MonoBehaviour
{
    public Tilemap frontTileMap;
    public Tilemap midTileMap;
    public Tilemap farTileMap;

    [Header("背景2")]
    public Tile frontTile2;
    public Tile midTile2;
    public Tile farTile2;

    [Header("背景3")]
    public Tile frontTile3;
    public Tile midTile3;
    public Tile farTile3;

    [Header("背景4")]
    public Tile frontTile4;
    public Tile midTile4;
    public Tile farTile4;

    [Header("地面瓦片")]
    public Tilemap groundTileMap;

    [Header("地面瓦片颜色")]
    public Color color1;
    public Color color2;
    public Color color3;

    /// <summary>
    /// Counts replacements. It is reduced modulo 3 before use, so the sets run 2, 3, 4 and then
    /// back to 2.
    /// </summary>
    private int currentBackgroundIndex = 0;

    //CheckPoint
    private float checkPointPosition_Far;
    private float checkPointPosition_Mid;
    private float checkPointPosition_Front;

    // 地图滚动速度
    public static float backSpeed;


    private void Awake()
    {
        // The starting positions act as the first checkpoint, so a death before any checkpoint
        // returns the layers to where they began.
        checkPointPosition_Far = farTileMap.gameObject.transform.position.x;
        checkPointPosition_Mid = midTileMap.gameObject.transform.position.x;
        checkPointPosition_Front = frontTileMap.gameObject.transform.position.x;
        // Starts at zero, so layers driven by BackGroundControl stand still when the scene loads.
        backSpeed = 0f;
    }

    public void ReplaceBackground()
    {
        // Worked example: on the fourth call the index is 3, which becomes 0 and picks set 2 with
        // color1 again.
        currentBackgroundIndex = currentBackgroundIndex % 3;
        Tile selectedFrontTile = null;
        Tile selectedMidTile = null;
        Tile selectedFarTile = null;

        switch (currentBackgroundIndex)
        {
            case 0:
                selectedFrontTile = frontTile2;
                selectedMidTile = midTile2;
                selectedFarTile = farTile2;
                groundTileMap.color = color1;
                break;
            case 1:
                selectedFrontTile = frontTile3;
                selectedMidTile = midTile3;
                selectedFarTile = farTile3;
                groundTileMap.color = color2;
                break;
            case 2:
                selectedFrontTile = frontTile4;
                selectedMidTile = midTile4;
                selectedFarTile = farTile4;
                groundTileMap.color = color3;
                break;
        }

        ReplaceTiles(frontTileMap, selectedFrontTile);
        ReplaceTiles(midTileMap, selectedMidTile);
        ReplaceTiles(farTileMap, selectedFarTile);

        // Incremented after use, so the first call picks set 2.
        currentBackgroundIndex++;
    }

    private void ReplaceTiles(Tilemap tilemap, Tile newTile)
    {
        // Only cells x 0 to 9 on row 0 are rewritten; tiles anywhere else on the map stay as they
        // were.
        for (int i = 0; i < 10; ++i)
        {
            Vector3Int position = new Vector3Int(i, 0, 0);
            tilemap.SetTile(position, newTile);
        }
    }

    public void SetCheckPointPosition()
    {
        checkPointPosition_Far = farTileMap.gameObject.transform.position.x;
        checkPointPosition_Mid = midTileMap.gameObject.transform.position.x;
        checkPointPosition_Front = frontTileMap.gameObject.transform.position.x;
    }

    /// <summary>
    /// MapControl passes the same duration it uses for the map, so the layers and the map land at
    /// the same moment.
    /// </summary>
    public void BackToPosition(float backTime)
    {
        // 此时岛屿是静止的
        backSpeed = 0f;

        // 平滑移动岛屿
        Sequence sequence = DOTween.Sequence();
        // Join runs the three moves alongside the first one, so the whole sequence lasts backTime
        // and OnComplete fires once, after all three layers have arrived.
        sequence.Append(farTileMap.gameObject.transform.DOMoveX(checkPointPosition_Far, backTime))
            .Join(midTileMap.gameObject.transform.DOMoveX(checkPointPosition_Mid, backTime))
            .Join(frontTileMap.gameObject.transform.DOMoveX(checkPointPosition_Front, backTime))
            .OnComplete(() =>
            {
                // 岛屿都归位了
                // 再恢复岛屿的移动速度
                backSpeed = 1f;

            });

        sequence.Play();
    }
}
