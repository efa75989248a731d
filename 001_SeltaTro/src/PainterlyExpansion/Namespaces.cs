// Namespaces of the Painterly component that its files import but that hold no types in this tree.
namespace PainterlyExpansion.Behaviors { }
namespace PainterlyExpansion.Behaviours { }
namespace PainterlyExpansion.Renderer { }
namespace PainterlyExpansion.Utils { }
namespace PainterlyExpansion.Components { }
namespace Aurora.PainterlyTypes.Behaviours.Panels.Analysis { }
namespace Aurora.Painterly.Dialogs { }
namespace Aurora.Geometry { }
namespace Aurora.AnnotationHelpers { }
namespace Aurora.Panels.Painterly { }
namespace blockExport { }
namespace ghio { }
