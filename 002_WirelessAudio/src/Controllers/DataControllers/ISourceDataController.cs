/*
 * Base contract for source data controllers: one read-only SourceModel plus an IDisposable
 * lifetime.
 */
using System;
using WirelessAudio.Models.SourceModels.Abstract;

namespace WirelessAudio.Controllers.DataControllers
{
    public interface ISourceDataController : IDisposable
    {
        ISourceModel SourceModel { get; }        
    }
}
