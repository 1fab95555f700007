// Stand-in for the DG.Tweening tween library: the scripts only import the namespace.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
