// Stand-in: namespaces of outside libraries that the game's scripts import but take nothing from
// (analytics, attribution, the in-house framework's unused parts, helper extensions). A namespace
// reaches another assembly only through a type it holds, so each has an internal marker class.
namespace GameAnalyticsSDK { internal static class NamespaceMarker { } }
namespace com.adjust.sdk { internal static class NamespaceMarker { } }
namespace Merlin { internal static class NamespaceMarker { } }
namespace Root.Core.NodeSystem { internal static class NamespaceMarker { } }
namespace Root.MVVM.Controller { internal static class NamespaceMarker { } }
namespace Root.MVVM.Model { internal static class NamespaceMarker { } }
namespace Root.MVVM.View { internal static class NamespaceMarker { } }
namespace Root.Utils.UnityGui { internal static class NamespaceMarker { } }
namespace System.Collections.Generic.Extensions { internal static class NamespaceMarker { } }
namespace Tools.UI.I2Loc { internal static class NamespaceMarker { } }
