// Stand-in for the Zenject dependency-injection add-on: only the attribute the scripts carry.
// Nothing injects here; the scripts fall back to looking their objects up.
namespace Zenject
{
    public class InjectAttribute : System.Attribute { }
}
