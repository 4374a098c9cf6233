/*
 * Predicate deciding, by file name, whether a scan uses that file.
 */
using System;

namespace Sage.Data.CRE.Transactional
{
    internal interface IFileScannerFilter
    {
        bool UseThisFile(String fileName);
    }
}
