using System;
using System.Collections.Generic;

namespace valtara.UI.Epub
{
    /// <summary>
    /// Centralizes EPUB internal-link / image-link resolution.
    /// </summary>
    public static class EpubLinkResolver
    {
        /// <summary>
        /// Scheme-less token that marks an image link.
        /// </summary>
        public const string IMAGE_LINK_SCHEME = "localhost:";

        /// <summary>
        /// Returns true when the href targets an external resource (e.g.
        /// http://, https://, mailto:, javascript:).
        /// </summary>
        public static bool IsExternalLink(string href)
        {
            // Null or empty means not external.
            if (string.IsNullOrEmpty(href)) return false;
            string trimmed = href.Trim();

            int colon = trimmed.IndexOf(':');
            // A colon at index 0 or 1 is not treated as a scheme. This keeps a one-letter prefix
            // such as "C:" from counting as external.
            if (colon <= 1) return false; // scheme is at least 2 chars

            int sep = trimmed.IndexOfAny(new char[] { '/', '\\', '#', '?' });
            // A colon after the first '/', '\\', '#' or '?' is part of the path. For example,
            // "a/b:c" is internal.
            if (sep >= 0 && sep < colon) return false; // colon is inside the path/fragment

            // The scheme characters may only be letters, digits, '+', '-' or '.'.
            for (int i = 0; i < colon; i++)
            {
                char c = trimmed[i];
                if (!(char.IsLetterOrDigit(c) || c == '+' || c == '-' || c == '.')) return false;
            }

            return true;
        }

        /// <summary>
        /// True when an href starts with the image link scheme.
        /// </summary>
        public static bool IsImageLink(string href)
        {
            if (string.IsNullOrEmpty(href)) return false;
            // Only leading whitespace is ignored. The match is case-insensitive.
            return href.TrimStart().StartsWith(IMAGE_LINK_SCHEME, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Splits an href into its "file" part and the "#fragment" component.
        ///
        /// Example:
        ///   SplitHref("images/cover.jpg#anchor", out file, out anchor)
        ///   -> file="images/cover.jpg", anchor="anchor"
        /// </summary>
        public static void SplitHref(string href, out string filePart, out string fragment)
        {
            filePart = string.Empty;
            fragment = string.Empty;
            // Both outputs are empty for null or empty input.
            if (string.IsNullOrEmpty(href)) return;

            string trimmed = href.Trim();
            // The split happens at the first '#'. For "a#b#c", the file part is "a" and the
            // fragment is "b#c".
            int hash = trimmed.IndexOf('#');
            if (hash < 0)
            {
                filePart = trimmed;
            }
            else
            {
                filePart = trimmed.Substring(0, hash);
                fragment = trimmed.Substring(hash + 1);
            }

            // The file part and the fragment are decoded separately, so an escaped "%23" stays
            // inside its own part.
            filePart = UrlDecode(filePart);
            fragment = UrlDecode(fragment);
        }

        /// <summary>
        /// Resolves a relative path against a base item reference (also relative)
        /// and returns a normalized relative path (forward slashes, no leading
        /// "./" or duplicate "../" segments).
        ///
        /// Example:
        ///   ResolveRelativePath("OEBPS/capt3.xhtml", "../images/cover.jpg")
        ///   -> "images/cover.jpg"
        /// </summary>
        public static string ResolveRelativePath(string baseItemRef, string href)
        {
            if (string.IsNullOrEmpty(href)) return string.Empty;

            // Backslashes become '/' before the leading-slash check, so "\\x" counts as
            // container-absolute.
            string normalizedHref = href.Replace('\\', '/');

            // Absolute path inside the container
            if (normalizedHref.StartsWith("/"))
            {
                // A leading '/' ignores the base entirely and resolves from the container root.
                return NormalizePath(normalizedHref.TrimStart('/'));
            }

            string baseDir = string.Empty;
            string normalizedBase = (baseItemRef ?? string.Empty).Replace('\\', '/');
            int slash = normalizedBase.LastIndexOf('/');
            // The base keeps everything up to and including its last '/'. A base without a '/'
            // gives an empty directory. For example, "OEBPS/c.xhtml" gives "OEBPS/".
            if (slash >= 0) baseDir = normalizedBase.Substring(0, slash + 1);

            return NormalizePath(baseDir + normalizedHref);
        }

        /// <summary>
        /// Normalizes a forward-slash path by discarding "." segments and
        /// collapsing "..". Keeps the relative (non-leading-slash) semantics.
        /// </summary>
        public static string NormalizePath(string path)
        {
            if (string.IsNullOrEmpty(path)) return string.Empty;

            // URL-decode whitespace etc
            string unescaped = UrlDecode(path.Replace('\\', '/'));

            // Empty segments from "//" or a trailing '/' are dropped.
            string[] segments = unescaped.Split('/');
            var stack = new List<string>();
            foreach (string raw in segments)
            {
                if (raw.Length == 0 || raw == ".") continue;
                if (raw == "..")
                {
                    // A ".." at the root is discarded rather than kept. For example, "../../a"
                    // becomes "a".
                    if (stack.Count > 0) stack.RemoveAt(stack.Count - 1);
                    continue;
                }
                stack.Add(raw);
            }

            // The result is lowercased, so callers comparing paths must lowercase their side too.
            return string.Join("/", stack).ToLowerInvariant();
        }

        /// <summary>
        /// Returns the final file name from a normalized EPUB path.
        /// </summary>
        public static string GetFileName(string normalizedPath)
        {
            if (string.IsNullOrEmpty(normalizedPath)) return string.Empty;
            int idx = normalizedPath.LastIndexOf('/');
            return idx >= 0 ? normalizedPath.Substring(idx + 1) : normalizedPath;
        }

        private static string UrlDecode(string value)
        {
            // Values without '%' are returned untouched, and so is null.
            if (string.IsNullOrEmpty(value) || value.IndexOf('%') < 0) return value;
            try
            {
                // If unescaping throws, the raw value is returned instead of failing.
                return Uri.UnescapeDataString(value);
            }
            catch (Exception)
            {
                return value;
            }
        }
    }
}
