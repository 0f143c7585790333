/*
 * Raises XMLResponse with a string each time an implementer has a reply.
 */
using System;

namespace WirelessAudio.Controllers.Communicators
{
    public interface IXmlResponseProvider
    {
        event Action<string> XMLResponse;
    }
}
