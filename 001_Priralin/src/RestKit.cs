// Six framework files import RestKit, but use nothing from it: the namespace only has to exist.
namespace RestKit
{
}
