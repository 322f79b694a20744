using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
public class VELTEREL_Utilities
{
    #region ShufflingEtc

    /// <summary>
    /// Shuffles in place, Fisher–Yates style, and returns the same list. Lists of zero or one item
    /// come back unchanged.
    /// </summary>
    public static List<T> ShuffleList<T>(List<T> list)
    {
        System.Random randomVal = new System.Random();
        int i = list.Count;

        while (i > 1) {
            i--;
            // k ranges over 0..i inclusive, so an item may keep its place.
            int k = randomVal.Next(i + 1);
            T value = list[k];
            list[k] = list[i];
            list[i] = value;
        }

        return list;
    }

    /// <summary>
    /// Returns maxRange items without repeats, or null when maxRange exceeds the slots from
    /// minRange on. Reorders valuesPool in place. minRange is the lowest index that can be picked.
    /// </summary>
    public static List<T> GetRandomUniqueValues<T>(int minRange, int maxRange, List<T> valuesPool) {
        if(maxRange <= valuesPool.Count - minRange) {
            List<T> list = new List<T>();
            int i = valuesPool.Count - 1;

            for (int j = 0; j < maxRange; j++) {
                // The int overload of Range excludes its maximum, so k lies in minRange..i.
                int k = UnityEngine.Random.Range(minRange, i + 1);
                T value = valuesPool[k];
                list.Add(value);
                // Swaps the pick to slot i and shrinks i, so it cannot be picked again.
                valuesPool[k] = valuesPool[i];
                valuesPool[i] = value;
                i--;
            }
            return list;
        } else {
            return null;
        }
    }

    /// <summary>
    /// Finds a canvas in the hierarchy of the given obj. Also looks up
    /// the hierarchy for a parent canvas.
    /// </summary>
    /// <param name="obj">Object whose parent canvas will be returned.</param>
    /// <returns></returns>
    public static Canvas GetParentCanvas(GameObject obj) {
        // A root object returns null, even when it carries a Canvas itself.
        if (obj.transform.parent != null) {
            if (obj.GetComponentInParent<Canvas>() != null) {
                return obj.GetComponentInParent<Canvas>();
            } else {
                return GetParentCanvas(obj.transform.parent.gameObject);
            }
        } else {
            return null;
        }
    }

    /// <summary>
    /// Looks at a 2D target based on lookfrom and lookAt positions.
    /// </summary>
    /// <param name="obj">the look from gameobject</param>
    /// <param name="target">The look at gameobject</param>
    /// <param name="inTime">The time it should take to look at the target</param>
    /// <param name="completeCallback">Callback for when the action has been completed</param>
    public static void LookAt2D(GameObject obj, GameObject target, float inTime, Action completeCallback) {
        Vector2 targetDir = (target.transform.position - obj.transform.position).normalized;
        // The Atan2 angle is measured from +X. Subtracting 90 turns the object's up axis toward
        // the target, e.g. a target straight above gives 0.
        float rot = Mathf.Atan2(targetDir.y, targetDir.x) * Mathf.Rad2Deg;
        rot -= 90f;
        Vector3 rotVec = new Vector3(0, 0, rot);
        // Tweens toward absolute Euler angles over inTime.
        LeanTween.rotate(obj, rotVec, inTime).setOnComplete(completeCallback);
    }

    /// <summary>
    /// Looks at a 2D target based on lookfrom and lookAt positions.
    /// </summary>
    /// <param name="obj">the look from gameobject</param>
    /// <param name="target">The look at gameobject</param>
    public static void LookAt2DImmediate(GameObject obj, GameObject target) {
        
        Vector2 targetDir = (target.transform.position - obj.transform.position).normalized;
        float rot = Mathf.Atan2(targetDir.y, targetDir.x) * Mathf.Rad2Deg;
        rot -= 90f;
        Vector3 rotVec = new Vector3(0, 0, rot);
        obj.transform.eulerAngles = rotVec;
    }

    /// <summary>
    /// Looks at a 2D target based on lookfrom and lookAt positions.
    /// </summary>
    /// <param name="obj">the look from gameobject</param>
    /// <param name="target">The look at gameobject</param>
    public static void LookAt2DImmediate(GameObject obj, Vector3 target) {

        Vector2 targetDir = (target - obj.transform.position).normalized;
        float rot = Mathf.Atan2(targetDir.y, targetDir.x) * Mathf.Rad2Deg;
        rot -= 90f;
        Vector3 rotVec = new Vector3(0, 0, rot);
        // As in the GameObject overload, the angle is a world one.
        obj.transform.eulerAngles = rotVec;
    }

    /// <summary>
    /// Given a number of points and a radius, this method returns the points on a circle wiht the given radius and evenly spaced.
    /// </summary>
    /// <param name="numberOfPoints"></param>
    /// <param name="radius"></param>
    /// <returns></returns>
    public static List<VELTEREL_Point> GetPointsOnACircle(int numberOfPoints, float radius) {
        var PosList = new List<VELTEREL_Point>();
        //This is the angle between each point, in radians (2 PI divided by the number of points)
        float perimiterIncrement = 2 * Mathf.PI / numberOfPoints;

        // For example, 4 points at radius 2 give about (2,0), (0,2), (-2,0) and (0,-2). Zero
        // points gives an empty list.
        for (int i = 0; i < numberOfPoints; i++) {
            VELTEREL_Point pos = new VELTEREL_Point();
            pos.x = radius * Mathf.Cos(perimiterIncrement * i);
            pos.y = radius * Mathf.Sin(perimiterIncrement * i);
            PosList.Add(pos);
        }
        return PosList;
    }

    //THIS IS ONLY FOR THE CHANCE OF DROP AND NO OTHER THING, 100 WILL GUARANTEE THE DROP
    public static bool GetChance(int chance) {
        // Range(1, 101) yields 1..100, so 100 always passes and 0 never does.
        int value = UnityEngine.Random.Range(1, 101);
        if (value <= chance) {
            return true;
        } else {
            return false;
        }
    }

    public static Vector2 GetScaledScreenPos(Vector2 pos, CanvasScaler scaler) {
        float xRatio = 1f,
            yRatio = 1f;
        // Both ratios stay 1 whenever the width equals the reference width. For example, a
        // 1080x1920 reference on a 540x960 screen maps (100,200) to (200,400).
        if (scaler.referenceResolution.x != Screen.width) {
            xRatio = scaler.referenceResolution.x / Screen.width;
            yRatio = scaler.referenceResolution.y / Screen.height;
        }

        return new Vector2(pos.x * xRatio, pos.y * yRatio);
    }




    /// <summary>
    /// Retruns the screen position for the given gameObject.
    /// </summary>
    /// <param name="target">Reference GameObject.</param>
    /// <param name="parentCanvas">Parent canvas associated with given gameobject.</param>
    /// <returns>Returns the screen position for the given gameObject.</returns>
    public static Vector2 GetScreenPosForObject(GameObject target, Canvas parentCanvas = null) {
        Vector2 pos;
        Canvas canvas;
        if (parentCanvas == null) {
            canvas = GetParentCanvas(target);
        } else {
            canvas = parentCanvas;
        }

        if (canvas != null) {
            // Overlay canvases need a null camera. Other canvases use their worldCamera, and no
            // canvas falls back to Camera.main.
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay) {
                pos = RectTransformUtility.WorldToScreenPoint(null, target.transform.position);
            } else {
                pos = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, target.transform.position);
            }
        } else {
            pos = Camera.main.WorldToScreenPoint(target.transform.position);
        }
        return pos;
    }

    public static Sprite GetSpriteFromTexutre2D(Texture2D tex) {
        if (tex != null) {
            // Covers the whole texture, with the pivot at its centre.
            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f));
        } else {
            return null;
        }
    }

    public static Texture2D GetTexture2DFromSprite(Sprite sprite)
    {
        // A sprite smaller than its texture gets its pixels copied into a new texture, which
        // needs a readable source. Otherwise the sprite's own texture is returned.
        if (sprite.rect.width != sprite.texture.width || sprite.rect.height != sprite.texture.height)
        {
            var newText = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
            var pixels = sprite.texture.GetPixels((int)sprite.textureRect.x,
                                                    (int)sprite.textureRect.y,
                                                    (int)sprite.textureRect.width,
                                                    (int)sprite.textureRect.height);
            newText.SetPixels(pixels);
            newText.Apply();
            return newText;
        }
        else
            return sprite.texture;
    }

    public static byte[] ConvertToBytesUTF8(string str) {
        // The default UTF8Encoding writes no byte order mark, and on decoding it replaces invalid
        // bytes with U+FFFD instead of throwing.
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        return encoding.GetBytes(str);
    }

    public static string ConvertToStringUTF8(byte[] bytes) {
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        return encoding.GetString(bytes);
    }

    public static string ConvertToStringBase64(byte[] bytes) {
        return Convert.ToBase64String(bytes);
    }

    public static byte[] ConvertToBytesBase64(string str) {
        // Throws FormatException when str is not valid Base64.
        return Convert.FromBase64String(str);
    }

    public static Vector3 LerpWithoutClamp(Vector3 A, Vector3 B, float t) {
        // t is not clamped, so A 0, B 1 and t 2 give 2.
        return A + (B - A) * t;
    }

    public static T GetComponentForTypeInParent<T>(GameObject obj) {
        // As with GetParentCanvas, a root object yields default(T).
        if (obj.transform.parent != null) {
            T type;
            type = obj.GetComponentInParent<T>();
            if (type != null) {
                return type;
            } else {
                return GetComponentForTypeInParent<T>(obj.transform.parent.gameObject);
            }
        } else {
            return default(T);
        }
    }

    #endregion

    public static string GetSecondsInTimeFormat(double seconds) {
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        // Hours are dropped; for example, 3725.5 s gives "02:05:500".
        return string.Format("{0:D2}:{1:D2}:{2:D3}",
                    t.Minutes,
                    t.Seconds, 
                    t.Milliseconds);
    }

    public static void SetParentForUIElement(GameObject parent, GameObject uielement) {
        // SetParent keeps the world position by default, so local position and scale are reset
        // afterwards. Rotation is left as is.
        uielement.transform.SetParent(parent.transform);
        uielement.transform.localPosition = Vector3.zero;
        uielement.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// t is elapsed time, b the start value, c the total change and d the duration. For example, t
    /// 0.5, b 0, c 10, d 1 gives 5.
    /// </summary>
    public static float GetEaseInOutQuad(float t, float b, float c, float d) {
        t /= d / 2;
        if (t < 1) return c / 2 * t * t + b;
        t--;
        return -c / 2 * (t * (t - 2) - 1) + b;
    }

    /// <summary>
    /// Only logs the roots and returns nothing. An a of zero divides by zero. For example, 1, -3, 2
    /// logs 2 and 1.
    /// </summary>
    public static void SolveQuadratic(double a, double b, double c) {
        double d = b * b - 4 * a * c;
        if (d > 0) {
            // Two real solutions
            double x1 = (-b + System.Math.Sqrt(d)) / (2 * a);
            double x2 = (-b - System.Math.Sqrt(d)) / (2 * a);
            Debug.Log("Two Real Solutions: " + x1 + "," + x2);
        } else if (d < 0) {
            d = -d;
            double reall = -b / (2 * a);
            double img = System.Math.Sqrt(d) / (2 * a);
            Debug.Log("Two Imaginary Solutions: " + reall + " +/- " + img + "i");
        } else {
            double reall = (-b + System.Math.Sqrt(d)) / (2 * a);
            Debug.Log("One Real Solution: " + reall);
        }
    }

    public static string colorToHex(Color32 color) {
        // Uppercase RRGGBB; alpha is dropped.
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
    }
    
    public static Color hexToColor(string hex) {
        // Accepts RRGGBB or RRGGBBAA. Fewer than 6 characters throws, and any length other than 8
        // keeps alpha at 255.
        hex = hex.Replace("0x", "");//in case the string is formatted 0xFFFFFF
        hex = hex.Replace("#", "");//in case the string is formatted #FFFFFF
        byte a = 255;//assume fully visible unless specified in hex
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        //Only use alpha if the string has enough characters
        if (hex.Length == 8) {
            a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
        }
        return new Color32(r, g, b, a);
    }

    public static float GetLinearlyInterpolatedYForX(float x, float x1, float y1, float x2, float y2) {
        // The line through (x1,y1) and (x2,y2) is not clamped, and x1 equal to x2 divides by zero.
        return y1 + (x - x1) * ((y2 - y1) / (x2 - x1));
    }
}

public class VELTEREL_Point
{
    public float x;
    public float y;
}
