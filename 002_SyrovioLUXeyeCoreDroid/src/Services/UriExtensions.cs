/*
 * Finds the file extension of a content or file URI by first recovering a filesystem path or
 * display name for it. GetRealPathFromUri handles document-provider URIs for external storage,
 * downloads and media on API 19 and later. It also handles other content URIs by querying a
 * column, and file URIs by their path. GetDataColumn runs every query. An unresolved case gives
 * null, and Path.GetExtension then returns null too, so callers see no extension.
 */
using System;
using System.IO;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using Uri = Android.Net.Uri;

namespace Syrovio.LUXeye.Core.Droid.Services
{
    public class UriExtensions
    {
        /// <summary>
        /// A file URI with path /storage/emulated/0/a.bin gives ".bin". A resolved path without a
        /// dot gives an empty string.
        /// </summary>
        public static string GetExtension(Context context, Uri uri)
        {
            string path = GetRealPathFromUri(context, uri);
            string extension = Path.GetExtension(path);
            return extension;
        }

        /// <see cref="https://stackoverflow.com/questions/20067508/get-real-path-from-uri-android-kitkat-new-storage-access-framework"/>
        /// <see cref="https://stackoverflow.com/questions/34927748/android-5-0-documentfile-from-tree-uri/36162691#36162691"/>
        private static string GetRealPathFromUri(Context context, Uri uri)
        {

            // DocumentProvider
            if ((int)Build.VERSION.SdkInt >= 19 && DocumentsContract.IsDocumentUri(context, uri))
            {
                // Within this branch, an unmatched authority or a non-primary storage volume falls
                // through to the final return null.
                if (IsExternalStorageDocument(uri))
                {
                    // Document ids have the form "type:relative/path": "primary:Download/a.bin"
                    // becomes the external storage directory plus "/Download/a.bin". Only the
                    // primary volume is resolved.
                    string[] uriSplits = DocumentsContract.GetDocumentId(uri).Split(':');
                    string type = uriSplits[0];

                    if ("primary".Equals(type, StringComparison.OrdinalIgnoreCase))
                    {
                        return Android.OS.Environment.ExternalStorageDirectory + "/" + uriSplits[1];
                    }
                }
                else if (IsDownloadsDocument(uri))
                {
                    // Only numeric downloads ids are resolved; others give null.
                    string id = DocumentsContract.GetDocumentId(uri);
                    if (!long.TryParse(id, out long downloadId))
                    {
                        return null;
                    }
                    // The numeric id is appended to the public downloads URI, and the _data column
                    // of that row is read.
                    Uri contentUri = ContentUris.WithAppendedId(
                        Uri.Parse("content://downloads/public_downloads"), downloadId);

                    return GetDataColumn(context, contentUri, null, null);
                }
                else if (IsMediaDocument(uri))
                {

                    // Media ids look like "image:42". The prefix picks the MediaStore table, and
                    // the number is matched against that table's _id column.
                    string[] uriSplits = DocumentsContract.GetDocumentId(uri).Split(':');
                    string type = uriSplits[0];

                    Uri contentUri = null;
                    if ("image".Equals(type))
                    {
                        contentUri = MediaStore.Images.Media.ExternalContentUri;
                    }
                    else if ("video".Equals(type))
                    {
                        contentUri = MediaStore.Video.Media.ExternalContentUri;
                    }
                    else if ("audio".Equals(type))
                    {
                        contentUri = MediaStore.Audio.Media.ExternalContentUri;
                    }

                    // Any prefix other than image, video or audio gives null.
                    if (contentUri == null)
                    {
                        return null;
                    }

                    string selection = "_id=?";
                    string[] selectionArgs = new string[]
                    {
                uriSplits[1]
                    };

                    return GetDataColumn(context, contentUri, selection, selectionArgs);
                }
            }
            else if ("content".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
            {

                // These two authorities are queried for _display_name instead of _data, so the
                // extension comes from the file's display name.
                if (IsGoogleDriveDocument(uri))
                {
                    const string columnName = "_display_name";
                    return GetDataColumn(context, uri, null, null, columnName);
                }
                else if (IsGmailDocument(uri))
                {
                    const string columnName = "_display_name";
                    return GetDataColumn(context, uri, null, null, columnName);
                }

                // Other content URIs are read from the _data column. If the cursor lacks that
                // column, GetColumnIndexOrThrow throws.
                return GetDataColumn(context, uri, null, null, "_data");
            }
            else if ("file".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
            {
                // File URIs already carry the path.
                return uri.Path;
            }

            return null;
        }


        /// <summary>
        /// Reads one column from the first row, or returns null when the cursor is null or empty.
        /// The cursor is closed in finally, even when reading throws. Exceptions from Query or
        /// GetColumnIndexOrThrow reach the caller.
        /// </summary>
        private static string GetDataColumn(Context context, Uri uri, string selection,
            string[] selectionArgs, string column = "_data")
        {

            ICursor cursor = null;
            string[] projection = { column };

            try
            {
                cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    int index = cursor.GetColumnIndexOrThrow(column);
                    return cursor.GetString(index);
                }
            }
            finally
            {
                cursor?.Close();
            }

            return null;
        }

        /// <summary>
        /// @param uri The Uri to check.
        /// @return Whether the Uri authority is ExternalStorageProvider.
        /// </summary>
        private static bool IsExternalStorageDocument(Uri uri)
        {
            return "com.android.externalstorage.documents".Equals(uri.Authority);
        }

        /// <summary>
        /// @param uri The Uri to check.
        /// @return Whether the Uri authority is DownloadsProvider.
        /// </summary>
        private static bool IsDownloadsDocument(Uri uri)
        {
            return "com.android.providers.downloads.documents".Equals(uri.Authority);
        }

        /// <summary>
        /// @param uri The Uri to check.
        /// @return Whether the Uri authority is MediaProvider.
        /// </summary>
        private static bool IsMediaDocument(Uri uri)
        {
            return "com.android.providers.media.documents".Equals(uri.Authority);
        }

        /// <summary>
        /// @param uri The Uri to check.
        /// @return Whether the Uri authority is Google Drive.
        /// </summary>
        private static bool IsGoogleDriveDocument(Uri uri)
        {
            return "com.google.android.apps.docs.storage.legacy".Equals(uri.Authority);
        }

        /// <summary>
        /// @param uri The Uri to check.
        /// @return Whether the Uri authority is Gmail.
        /// </summary>
        private static bool IsGmailDocument(Uri uri)
        {
            return "gmail-ls".Equals(uri.Authority);
        }

    }
}
