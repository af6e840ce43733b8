/*
 * Span of text with start and end indices, its text and its token kind.
 */
using System;

namespace System.Net.Entities
{
    internal struct Token
    {
        public Int32 StartIndex;
        public Int32 EndIndex;
        public String Text;
        public TokenType Type;
    }
}
