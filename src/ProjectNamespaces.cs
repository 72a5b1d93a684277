// The project's own namespaces that files import but that hold no type of this project's scripts.
namespace ConstructBots { }
namespace BotPartEditor { }
namespace TransformerCraftLib { }
