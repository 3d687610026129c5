// Stand-in for 2D Toolkit (tk2d): the text mesh, font data and sprite components the scripts set.
using UnityEngine;

public class tk2dFontData : MonoBehaviour { }

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public tk2dFontData font;
    public Vector3 scale = new Vector3(1, 1, 1);
}

public class tk2dSprite : MonoBehaviour
{
    public Color color = new Color(1, 1, 1, 1);
}
