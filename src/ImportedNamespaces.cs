// Namespaces that some files import but that supply nothing those files use; declared empty so the
// using lines resolve.
namespace Engine.Lib { }
namespace Engine.Experiment { }
namespace Game.Utils { }
namespace Game.Managers { }
namespace Backend { }
namespace Game.Scripts.Mechanics.Multiplayer.NetworkProvider { }
namespace com.dod.standards { }
