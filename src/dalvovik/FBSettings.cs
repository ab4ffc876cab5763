/*
 * Exposes a static AppId that always returns an empty string, with an empty constructor.
 */
namespace dalvovik {
    public class FBSettings {
        public FBSettings() {
            
        }
        
        public static string AppId {
            get {
                return string.Empty;
            }
        }
    }

}
