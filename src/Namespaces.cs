// Namespaces that the code imports and that hold nothing it uses yet.

namespace Lanvivia.Networking.PeerToPeer.Serialisation
{
}

namespace NeonPlay.Managers
{
}

namespace Lanvivia.Views
{
}

namespace Lanvivia.Asynchronous.Operations
{
}

namespace Lanvivia.Utilities
{
}

namespace Lanvivia.Utilities.Collections
{
}

namespace Lanvivia.RuntimeFiltering
{
}

namespace Lanvivia.Events
{
}

namespace Lanvivia.Exceptions
{
}

namespace Lanvivia.CodeGeneration
{
}

namespace Lanvivia.Dependencies
{
}

namespace Lanvivia.Diagnostics
{
}

namespace Lanvivia.Enumeration
{
}

namespace Lanvivia.Logging
{
}

namespace Lanvivia.Serialisation
{
}

namespace Lanvivia.Collections.Generic.Extensions
{
}

namespace Lanvivia.Networking.Common.Diagnostics.Stats
{
}

namespace Lanvivia.Networking.Common.Messaging
{
}

namespace Lanvivia.Networking.PeerToPeer.NetIDManager
{
}

namespace Lanvivia.Unity.Utils
{
}

namespace ExtendedSerialisationBehaviour
{
}
