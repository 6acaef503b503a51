using ShmUtils;

public class FacebookManager : Singleton<CharacterControl>
{
    void Awake()
    {
    }
}
