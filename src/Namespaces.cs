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

namespace Lanvivia.Unity.Utils
{
}

namespace ExtendedSerialisationBehaviour
{
}
