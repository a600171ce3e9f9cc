// Stand-in for outside namespaces that first-commit `using` lines name but whose code the game never calls: declared empty.
namespace GameHubObjectModel
{
}

namespace GameHubObjectModel.Internal
{
}

namespace Mp
{
}

namespace P31RestKit.PowerUp
{
}
