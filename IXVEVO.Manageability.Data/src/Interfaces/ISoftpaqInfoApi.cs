/*
 * Declares lookup of softpaq information by one id given as a string or an int, by a sequence of
 * such ids, or by a predicate, and saving of one record or many.
 */
using IXVEVO.Manageability.Data.Models.SpInfoModels;
using System;
using System.Collections.Generic;

namespace IXVEVO.Manageability.Data.Interfaces
{
    /// <summary>
    /// Softpaq Information resource interface.
    /// </summary>
    public interface ISoftpaqInfoApi
    {
        // Methods

        SoftpaqInfo GetSoftpaqInfo(string softpaqId);

        SoftpaqInfo GetSoftpaqInfo(int softpaqId);

        IEnumerable<SoftpaqInfo> GetSoftpaqInfos(IEnumerable<string> softpaqIds);

        IEnumerable<SoftpaqInfo> GetSoftpaqInfos(IEnumerable<int> softpaqIds);

        IEnumerable<SoftpaqInfo> GetSoftpaqInfos(Func<SoftpaqInfo, bool> predicate);

        void Save(SoftpaqInfo softpaqInfo);

        void Save(IEnumerable<SoftpaqInfo> softpaqInfos);
    }
}
