/*
 * Declares an empty singleton component for this manager.
 */
using static ZalvovexUtils;

public class FacebookManager : Singleton<FacebookManager>
{
    void Awake()
    {
    }
}
