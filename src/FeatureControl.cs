 /// <summary>
 /// Singleton that only declares the eFeature enum, whose single member RainbowColor is 0.
 /// </summary>
 public class FeatureControl : ZalvovexUtils.Singleton<FeatureControl>
 {
     public enum eFeature
     {
        RainbowColor = 0
     }
 }
