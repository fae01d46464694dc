/// <summary>
/// A friend as GameCenterWrapper caches it (stored with XmlSerializer); avatarPath is the saved photo.
/// </summary>
public class GCFriend
{
	public string id;
	public string alias;
	public string avatarPath;
}
