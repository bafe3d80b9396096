/*
 * Flags a pending commit request and receives the resulting data keyed first by security, then by
 * field.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    public interface ICommitRequest
    {
        bool IsCommitRequest { get; set; }

        void OnCommitDataReady(Dictionary<Security, Dictionary<Field, object>> data);
    }
}
