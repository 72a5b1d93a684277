// Stand-in for the Parse SDK: only imported by the game, so the namespace is all there is.
namespace Parse
{
}
