// Stand-in for spine-unity's SkeletonDataAsset: an asset with a name only (the skeleton art is not here).
public class SkeletonDataAsset : UnityEngine.Object
{
}
