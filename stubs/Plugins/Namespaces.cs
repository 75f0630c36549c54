// Stand-ins for plug-in namespaces that src/ names only in `using` lines: each needs one type to exist.
namespace MN { static class Placeholder { } }
namespace InteractionApp { static class Placeholder { } }
namespace Dialog { static class Placeholder { } }
namespace DevelopEngineUI { static class Placeholder { } }
namespace Wilberforce { static class Placeholder { } }
namespace MyMessagerBox { static class Placeholder { } }
namespace MyMessagerBox.UI { static class Placeholder { } }
namespace ElicitIce { static class Placeholder { } }
namespace Napi { static class Placeholder { } }
