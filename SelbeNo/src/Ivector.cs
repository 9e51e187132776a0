using System;

namespace SelbeNo
{
    /// <summary>
    /// A parsed vector image, made by the Iimage that draws it; ImageFactory keeps it until Clear.
    /// </summary>
    interface Ivector : IDisposable
    {
    }
}
