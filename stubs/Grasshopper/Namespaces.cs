// Grasshopper namespaces the component imports without using any of their types.
namespace Grasshopper.Kernel.Parameters { internal static class NamespaceMarker { } }
namespace Grasshopper.Kernel.Types { internal static class NamespaceMarker { } }
namespace Grasshopper.Kernel.Attributes { internal static class NamespaceMarker { } }
namespace Grasshopper.Kernel.Geometry { internal static class NamespaceMarker { } }
namespace Grasshopper.GUI { internal static class NamespaceMarker { } }
namespace Grasshopper.GUI.Canvas { internal static class NamespaceMarker { } }
namespace Grasshopper.GUI.Gradient { internal static class NamespaceMarker { } }
namespace Grasshopper.GUI.HTML { internal static class NamespaceMarker { } }
namespace Grasshopper.Plugin { internal static class NamespaceMarker { } }
namespace Grasshopper.UI { internal static class NamespaceMarker { } }
