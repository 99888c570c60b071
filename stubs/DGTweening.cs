// Stand-in for the DG.Tweening animation add-on: the scripts import its namespace but call nothing in it.
namespace DG.Tweening
{
    static class DOTween { }
}
