// Stand-in for NamePipe.IInterProcessConnection of the maker's NamePipe library (not available):
// one message per connection: Connect, Write and/or Read, Close.
using System;

namespace NamePipe
{
    public interface IInterProcessConnection : IDisposable
    {
        void Connect();

        string Read();

        void Write(string text);

        void Close();
    }
}
