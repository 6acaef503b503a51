 public class FeatureControl : ShmUtils.Singleton<FeatureControl>
 {
     public enum eFeature
     {
        RainbowColor = 0
     }
 }
