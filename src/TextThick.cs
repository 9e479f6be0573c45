using UnityEngine.UI;

// A Text drawn with a thick outline; the outline is the renderer's work.
public class TextThick : Text
{
}
