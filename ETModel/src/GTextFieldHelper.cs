/*
 * Text field helpers: one caps a field's width at that of a sample string, the other recolors each
 * character with a hue that cycles over time.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

namespace ETModel
{
    public static class GTextFieldHelper
    {
        public const string defaultTestStr = "玩家昵称六字";
        /// <summary>
        /// The sample is laid out first to get its auto-sized width. The real text is then set, and
        /// if it is wider, the field is clamped to that width with auto-size off. An empty sample
        /// just leaves auto-size on.
        /// </summary>
        public static void SetTextWithLimitLength(this GTextField self, string text, string limitTestStr = defaultTestStr)
        {
            if (!string.IsNullOrEmpty(limitTestStr))
            {
                self.autoSize = AutoSizeType.Both;
                self.text = limitTestStr;
                var width = self.width;
                
                self.text = text;
                if (self.width > width)
                {
                    self.width = width;
                    self.autoSize = AutoSizeType.None;
                }
                
            }
            else
            {
                self.autoSize = AutoSizeType.Both;
                self.text = text;
            }
        }

        public static void AddRainbowEffect(this GTextField self, float hueShiftSpeed = 0.8f, float hueShiftWaveSize = 0.08f)
        {
            self.textField.applyEffect = colors => Rainbow_ApplyEffect(colors, hueShiftSpeed, hueShiftWaveSize);
        }

        /// <summary>
        /// Each character owns four vertex colors, so the hue is chosen once per group of four and
        /// each vertex keeps its own alpha. The hue is PingPong(time × speed + index × waveSize,
        /// 1); at time zero with waveSize 0.08, the fourth character gets 0.24.
        /// </summary>
        public static void Rainbow_ApplyEffect(IList<Color32> colors, float hueShiftSpeed = 0.8f,
            float hueShiftWaveSize = 0.08f)
        {
            int elementsPerChar = 4;
            int charIndex = 0;

            for (int i = 0; i < colors.Count; i += elementsPerChar)
            {
                Color charColor = Color.HSVToRGB(Mathf.PingPong(Time.realtimeSinceStartup * hueShiftSpeed + (charIndex * hueShiftWaveSize), 1f), 1f, 1f);
                for (int j = i; j < i + elementsPerChar; j++)
                {
                    charColor.a = colors[j].a / 255f;
                    colors[j] = charColor;
                    
                }
                charIndex++;
            }
        }
    }
}
