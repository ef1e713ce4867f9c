// Stand-in for the BestHTTP library: the response of a request (status, headers, body, streamed fragments).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public sealed class HTTPResponse : IDisposable
    {
        readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        readonly object fragmentLock = new object();
        List<byte[]> fragments;
        string text;
        Texture2D texture;

        internal HTTPResponse(int statusCode) { StatusCode = statusCode; }

        public int StatusCode { get; private set; }
        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
        public byte[] Data { get; internal set; }

        public string DataAsText
        {
            get
            {
                if (text == null && Data != null) text = Encoding.UTF8.GetString(Data);
                return text;
            }
        }

        public Texture2D DataAsTexture2D
        {
            get
            {
                if (texture == null && Data != null)
                {
                    texture = new Texture2D(0, 0);
                    texture.LoadImage(Data);
                }
                return texture;
            }
        }

        internal void AddHeader(string name, string value)
        {
            List<string> list;
            if (!headers.TryGetValue(name, out list)) headers[name] = list = new List<string>();
            list.Add(value);
        }

        /// <summary>First value of the named header (any case), or null.</summary>
        public string GetFirstHeaderValue(string name)
        {
            List<string> list;
            return headers.TryGetValue(name, out list) && list.Count > 0 ? list[0] : null;
        }

        /// <summary>Adds a received fragment; true when it is the first one waiting to be taken.</summary>
        internal bool AddFragment(byte[] fragment)
        {
            lock (fragmentLock)
            {
                bool first = fragments == null;
                if (first) fragments = new List<byte[]>();
                fragments.Add(fragment);
                return first;
            }
        }

        internal bool HasFragments { get { lock (fragmentLock) return fragments != null; } }

        /// <summary>The fragments received since the last call, or null when there are none.</summary>
        public List<byte[]> GetStreamedFragments()
        {
            lock (fragmentLock)
            {
                List<byte[]> taken = fragments;
                fragments = null;
                return taken;
            }
        }

        public void Dispose()
        {
            lock (fragmentLock) fragments = null;
        }
    }
}
