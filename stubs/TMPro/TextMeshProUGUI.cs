// Stand-in for TextMesh Pro's UI text component: a Graphic holding a string; alpha is the colour's alpha.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        #region Fields
        private string mText = "";
        #endregion

        #region Properties
        public string text
        {
            get { return mText; }
            set { mText = value; }
        }

        public float alpha
        {
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }
        #endregion
    }
}
