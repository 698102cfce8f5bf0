// Stand-in for Unity's engine (UnityEngine.UI), written for this project to run the game on plain .NET. Not Unity's code.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI;

public class Graphic : Behaviour
{
    [SerializeField] Color mColor = Color.white;

    public Color color { get => mColor; set => mColor = value; }
}

public class Image : Graphic
{
    [SerializeField] float mFillAmount = 1f;
    [SerializeField] Sprite mSprite;

    public float fillAmount { get => mFillAmount; set => mFillAmount = Mathf.Clamp01(value); }
    public Sprite sprite { get => mSprite; set => mSprite = value; }
}

public class Text : Graphic
{
    [SerializeField] string mText = "";

    public string text { get => mText; set => mText = value; }
}

public class Selectable : Behaviour
{
    /// <summary>
    /// Only CanvasGroups decide here: unlike Unity, the Selectable has no interactable flag of its
    /// own and ignoreParentGroups is not checked.
    /// </summary>
    public bool IsInteractable()
    {
        for (Transform t = transform; t != null; t = t.parent)
        {
            foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
            {
                if (!g.interactable)
                    return false;
            }
        }
        return true;
    }
}

public class Button : Selectable
{
    [Serializable]
    public class ButtonClickedEvent : UnityEvent { }

    [SerializeField] ButtonClickedEvent mOnClick = new ButtonClickedEvent();

    public ButtonClickedEvent onClick => mOnClick;

    public void OnPointerClick()
    {
        if (isActiveAndEnabled && IsInteractable())
            mOnClick.Invoke();
    }
}

public class Toggle : Selectable { }
