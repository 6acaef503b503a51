// Stand-in for Unity's UI: UnityEngine.CanvasGroup and UnityEngine.UI graphics and controls (plain, nothing drawn).
using UnityEngine.Events;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        [SerializeField] Material m_Material;

        /// <summary>
        /// Unity returns a shared default material when none is set; this stub creates and keeps a
        /// new material with no shader.
        /// </summary>
        public Material material => m_Material == null ? (m_Material = new Material((Shader)null)) : m_Material;
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1;

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;

        public float value
        {
            get => m_Value;
            // Unity clamps to minValue..maxValue; this stub always clamps to 0..1.
            set => m_Value = Mathf.Clamp01(value);
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }
}
