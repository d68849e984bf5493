// Named by the viewer's and the tunnel's using lines; none of its types are used here.
namespace Velneto.RISr2.Configuration
{
}
