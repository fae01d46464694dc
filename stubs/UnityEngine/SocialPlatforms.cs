// Stand-in for Unity's UnityEngine.SocialPlatforms namespace: the game (built for iOS, UNITY_IPHONE) only imports it,
// and a namespace exists for the importing assembly only once it holds a type.
namespace UnityEngine.SocialPlatforms { internal enum TimeScope { AllTime } }
