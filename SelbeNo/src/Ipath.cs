using System;

namespace SelbeNo
{
    /// <summary>
    /// One element of a parsed vector image: a path, or a group of them.
    /// </summary>
    interface Ipath : IDisposable
    {
    }
}
