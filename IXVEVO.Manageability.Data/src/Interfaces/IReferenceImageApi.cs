/*
 * Declares a disposable store of reference images that returns all of them or those a predicate
 * selects, and saves one image at a time.
 */
using IXVEVO.Manageability.Data.Models.ReferenceImageModels;
using System;
using System.Collections.Generic;

namespace IXVEVO.Manageability.Data.Interfaces
{
    /// <summary>
    /// Interface for Reference Image resource.
    /// </summary>
    public interface IReferenceImageApi : IDisposable
    {
        // Methods

        IEnumerable<ReferenceImage> GetReferenceImages();

        IEnumerable<ReferenceImage> GetReferenceImages(Func<ReferenceImage, bool> predicate);

        void Save(ReferenceImage referenceImage);
    }
}
