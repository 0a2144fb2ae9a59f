// Stand-in for the spine-unity namespaces that src names only in using lines (Spine.Unity.Examples, Spine.Unity.Modules.AttachmentTools).
namespace Spine.Unity.Examples
{
	static class NamespaceMarker { }
}

namespace Spine.Unity.Modules.AttachmentTools
{
	static class NamespaceMarker { }
}
