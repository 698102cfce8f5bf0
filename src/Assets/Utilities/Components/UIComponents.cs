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
        public int index { get; private set; }

        public virtual void UpdateContent(int pIndex)
        {
            index = pIndex;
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
                var item = Instantiate(mItemPrefab, transform);
                item.UpdateContent(i);
            }
        }
    }
}
