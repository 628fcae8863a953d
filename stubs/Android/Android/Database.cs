// Stand-in for Android.Database: the cursor interface that ContentResolver.Query returns.
using System;

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        int GetInt(int columnIndex);
        string GetString(int columnIndex);
        void Close();
    }
}
