/*
 * Builds the game's sprites and on-screen messages as GameObjects. Solid-colour sprites fill a new
 * texture, and image sprites load PNG bytes into a texture. Both kinds then go through the private
 * CreateSprite, which sets position and scale, attaches a centred Sprite and adds a BoxCollider
 * when asked. Each of the four messages is created on its first ON call and kept in a static
 * field; later calls only show or hide that object, so each message exists at most once.
 */
using UnityEngine;
public static class GO
{
    /// <summary>
    /// 100 texture pixels make one world unit, so a 32 px wide texture at scale 1 spans 0.32 units;
    /// Physics.Raycast measures the hit rectangle the same way.
    /// </summary>
    private const float pixelsPerUnit = 100f;
    public static readonly Color Color_bg1 = new Color(0.16f, 0.2f, 0.27f, 1f);
    public static readonly Color Color_bg2 = new Color(0.04f, 0.05f, 0.08f, 1f);
    public static readonly Color ColorTransparent = new Color(1f, 1f, 1f, 0f);
    private static readonly Vector3 posRep = new Vector3(0f, 0f, -2f);
    /// <summary>
    /// Null until the matching ON first runs; ON hands back the object to store here.
    /// </summary>
    static GameObject goRepStart = null;
    static GameObject goRepUpdate = null;
    static GameObject goRepStop = null;
    static GameObject goWin = null;

    // A sprite of width x height pixels of one colour, at scale 1
    public static GameObject CreateSprite(string name, Color color, Vector3 position, int width, int height, bool collider)
    {
        Texture2D texture = new Texture2D(width, height);
        // One entry per pixel, read back at index y * width + x, so the host takes the colour from
        // entry 0.
        Color[] pixels = new Color[width * height];
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = color;
        }
        texture.SetPixels(pixels);
        texture.Apply();
        return CreateSprite(name, texture, position, new Vector3(1f, 1f, 1f), collider);
    }

    // A sprite of a PNG image
    public static GameObject CreateSprite(string name, byte[] png, Vector3 position, Vector3 scale, bool collider)
    {
        return CreateSprite(name, LoadTexture(png), position, scale, collider);
    }

    public static void SetSprite(byte[] png, GameObject go)
    {
        go.GetComponent<SpriteRenderer>().sprite = ToSprite(LoadTexture(png));
    }

    static GameObject CreateSprite(string name, Texture2D texture, Vector3 position, Vector3 scale, bool collider)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        go.transform.localScale = scale;
        go.AddComponent<SpriteRenderer>().sprite = ToSprite(texture);
        // Without a BoxCollider, Physics.Raycast never returns this object.
        if (collider) go.AddComponent<BoxCollider>();
        return go;
    }

    static Texture2D LoadTexture(byte[] png)
    {
        // LoadImage replaces the 2 x 2 size with the PNG's own size; if loading fails, the texture
        // stays 2 x 2.
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(png);
        return texture;
    }

    static Sprite ToSprite(Texture2D texture)
    {
        // Pivot (0.5, 0.5) puts the image's middle at the transform position.
        return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
    }

    // [ MESSAGES over the panel ]-----------------------------------------------
    public static void ONrepStart() { goRepStart = ON(goRepStart, "repStart", "Start error"); }
    public static void OFFrepStart() { OFF(goRepStart); }
    public static void ONrepUpdate() { goRepUpdate = ON(goRepUpdate, "repUpdate", "Update error"); }
    public static void OFFrepUpdate() { OFF(goRepUpdate); }
    public static void ONrepStop() { goRepStop = ON(goRepStop, "repStop", "Game over"); }
    public static void OFFrepStop() { OFF(goRepStop); }
    public static void ONwin() { goWin = ON(goWin, "win", "You win!"); }
    public static void OFFwin() { OFF(goWin); }

    /// <summary>
    /// Creates only when go is null, so callers must store the result back in their field, or each
    /// call makes another object.
    /// </summary>
    static GameObject ON(GameObject go, string name, string text)
    {
        if (go == null)
        {
            go = new GameObject(name);
            go.transform.position = posRep;
            go.AddComponent<TextMesh>().text = text;
        }
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Hides without destroying, so the next ON reuses the object; does nothing if ON never ran.
    /// </summary>
    static void OFF(GameObject go)
    {
        if (go != null) go.SetActive(false);
    }
}
