// Small helpers that make scene objects the way Unity's editor would hold them.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static class UI
    {
        /// <summary>A plain (3D) object under parent (null: a root) with the given components.</summary>
        public static GameObject Obj(Transform parent, string name, params Type[] components)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>A UI object: RectTransform first, then the given components.</summary>
        public static GameObject Node(Transform parent, string name, params Type[] components)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<RectTransform>();
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        public static T Add<T>(Transform parent, string name) where T : Component
        {
            return Node(parent, name, typeof(T)).GetComponent<T>();
        }

        public static Text Label(Transform parent, string name, string text = "")
        {
            Text label = Add<Text>(parent, name);
            label.text = text;
            return label;
        }

        public static CanvasGroup Group(Transform parent, string name)
        {
            return Add<CanvasGroup>(parent, name);
        }

        /// <summary>
        /// A gazable button: Image, Button and GazeActionUIButton (a held gaze of triggerTime
        /// seconds clicks it; 0: taps only). click is what the inspector's OnClick list holds.
        /// </summary>
        public static Button Btn(Transform parent, string name, UnityAction click = null, float triggerTime = 2f)
        {
            Button button = Plain(parent, name, click);
            button.gameObject.AddComponent<GazeActionUIButton>().triggerTime = triggerTime;
            return button;
        }

        /// <summary>A button for touch only (the flat player's): Image and Button.</summary>
        public static Button Plain(Transform parent, string name, UnityAction click = null)
        {
            Button button = Node(parent, name, typeof(Image), typeof(Button)).GetComponent<Button>();
            if (click != null) button.onClick.AddListener(click);
            return button;
        }

        /// <summary>A slider with a handle image.</summary>
        public static Slider Bar(Transform parent, string name)
        {
            Slider slider = Add<Slider>(parent, name);
            slider.handleRect = (RectTransform)Add<Image>(slider.transform, "Handle").transform;
            return slider;
        }

        public static void Size(Component c, float width, float height)
        {
            ((RectTransform)c.transform).sizeDelta = new Vector2(width, height);
        }

        /// <summary>A blank sprite with the name the scripts look for.</summary>
        public static Sprite Sprite(string name)
        {
            Sprite sprite = new Sprite();
            sprite.name = name;
            return sprite;
        }

        public static Texture2D Texture(string name, int width, int height)
        {
            Texture2D texture = new Texture2D(width, height);
            texture.name = name;
            return texture;
        }

        public static Material Mat(string name)
        {
            Material material = new Material();
            material.name = name;
            return material;
        }

        public static GameObject Off(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        public static T Off<T>(T c) where T : Component
        {
            c.gameObject.SetActive(false);
            return c;
        }
    }
}
