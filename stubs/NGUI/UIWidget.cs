// Stand-in for NGUI's widgets and panel: they hold the colours, text and alpha that the game sets.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UISprite : UIWidget
{
}

public class UILabel : UIWidget
{
    public string text = "";
    public int fontSize = 20;
    public Color gradientTop = Color.white;
    public Color gradientBottom = Color.white;
    public Color effectColor = Color.black;
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
}
