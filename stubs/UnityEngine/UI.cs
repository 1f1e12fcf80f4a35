// Stand-in for the Unity engine: UnityEngine.Events, UnityEngine.UI, Tilemaps and the 2D light (no drawing).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class CanvasScaler : Behaviour
    {
        public float scaleFactor = 1;
    }
}

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject
    {
    }

    public class Tile : TileBase
    {
    }

    public class Tilemap : Behaviour
    {
        public Color color = Color.white;
        private Dictionary<(int, int, int), TileBase> tiles = new Dictionary<(int, int, int), TileBase>();

        public void SetTile(Vector3Int position, TileBase tile)
        {
            tiles[(position.x, position.y, position.z)] = tile;
        }

        public TileBase GetTile(Vector3Int position)
        {
            return tiles.TryGetValue((position.x, position.y, position.z), out TileBase tile) ? tile : null;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public float intensity = 1;
    }
}
