/*
 * UI pieces: a glow that always comes with an Image, the button types, and a scroll view that
 * creates one item per index from a prefab.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Utilities.Components
{
    [RequireComponent(typeof(Image))]
    public class GlowingSprite : MonoBehaviour
    {
        public Image GetImage()
        {
            return GetComponent<Image>();
        }
    }

    public class SimpleButton : Button
    {
    }

    public class SimpleTMPButton : SimpleButton
    {
        public TextMeshProUGUI label;
    }

    public class OptimizedScrollItem : MonoBehaviour
    {
        // Fills the item with the content at pIndex; each kind of item says what that is.
        public virtual void UpdateContent(int pIndex)
        {
        }
    }

    public class OptimizedVerticalScrollView : MonoBehaviour
    {
        [SerializeField]
        private OptimizedScrollItem mItemPrefab;

        public void Initialize(int pCount)
        {
            for (int i = 0; i < pCount; i++)
            {
                // Each call makes pCount copies under the view and fills item i with
                // UpdateContent(i), counting from 0.
                var item = Instantiate(mItemPrefab, transform);
                item.UpdateContent(i);
            }
        }
    }
}
