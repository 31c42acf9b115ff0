/*
 * Reads a file's Windows shell detail columns once, in the constructor, into a dictionary from
 * header text to value text, and exposes them as typed properties for an asset record. GetMetadata
 * opens the file's parent directory through the Shell.Application COM object and collects the
 * column headers by index. It then finds the file among the folder items and stores each non-empty
 * column value under its header. Most properties read only that dictionary through getKeyMetaData,
 * so they show the file as it was when the object was built. The duration property instead reopens
 * the file through ShellFile on every read.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Shell32;

using log4net;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

namespace NorvaVan.Utilities
{
   public class FileMetaData
    {
        /// <summary>
        /// Shell folder for the file's directory. Both GetMetadata and GetFolderMetadataDetailsKey
        /// overwrite it, and the column indexes GetMetadata uses with it come from the same
        /// directory.
        /// </summary>
        Shell32.Folder objFolder;
        string m_path;
        FileInfo m_fInfo;
        /// <summary>
        /// Maps each non-empty shell column header of the file to its value. It is filled once in
        /// the constructor, so an absent key means the column was missing or empty.
        /// </summary>
        Dictionary<string, string> m_MetaData;

        public FileMetaData(string filePath)
        {
            m_path = filePath;
            m_fInfo = new FileInfo(m_path);
            // Runs after m_path is set, and every property that reads m_MetaData depends on it
            // being filled here.
            m_MetaData = GetMetadata(m_path);
        }
       [STAThreadAttribute]
        public Shell32.Folder GetShell32NameSpaceFolder(object folder)
        {
            // Creates the shell application late-bound from its ProgID and calls its NameSpace
            // method by reflection. The returned object is cast to the Shell32.Folder interface.
            Type shellAppType = Type.GetTypeFromProgID("Shell.Application");
            object shell = Activator.CreateInstance(shellAppType);
            return (Shell32.Folder)shellAppType.InvokeMember("NameSpace",
            BindingFlags.InvokeMethod, null, shell, new object[] { folder });
        }

       /// <summary>
       /// Tries the keys in the given order and returns the value of the first key present, so
       /// earlier keys take priority. For title, when both Title and Subject exist, the Title text
       /// wins. Returns an empty string when no key is present; GetMetadata never stores empty
       /// values, so an empty result can only mean absence.
       /// </summary>
       string getKeyMetaData(string[] allkeys)
       {
           for (int i = 0; i < allkeys.Length; i++)
           {
               if (m_MetaData.ContainsKey(allkeys[i]))
               {
                   return m_MetaData[allkeys[i]];
               }
           }
           return string.Empty;
       }
       /// <summary>
       /// Same lookup, except that absence becomes null instead of an empty string.
       /// </summary>
       string getKeyMetaDataNull(string[] allkeys)
       {
           string keyvalue = getKeyMetaData(allkeys);
           if (keyvalue.Equals(string.Empty))
           {
               keyvalue = null;
           }
           return keyvalue;
       }

        //For generating UUID for every asset
        public string uuid
        {
            get
            {
                // A new GUID is made on every read, so two reads of uuid on one object differ. A
                // caller that needs one id must read it once and keep it.
                return Guid.NewGuid().ToString();
            }
        }
        public string appid
        {
            get
            {
                return "Desktop";
            }
        }
        //Mimetype of the file
        public string ctype
        {
            get
            {
                // Derived from the extension only, never from the file content; dtype is derived
                // in turn from this value.
                return WebUtil.GetMimeType(this.ext);
            }
        }
        //Data type derived from the mimetype
        public string dtype
        {
            get
            {
                return WebUtil.GetDType(this.ctype);
            }
        }
      
        //File size
        public long size
        {
            get
            {
                string[] key_size = { "Size" };
                // The shell's size text is split on whitespace into a number and a unit. For
                // example, "1.5 MB" gives "1.5" and "MB", and 1.5 * 1024 * 1024 = 1572864 bytes. A
                // missing key splits an empty string into one empty token, which returns 0.
                string[] sizeinfo = getKeyMetaData(key_size).Split();
                if (string.IsNullOrEmpty(sizeinfo[0]))
                {
                    return 0;
                }
                double filesize = Convert.ToDouble(sizeinfo[0]);
                // Any unit other than KB, MB, GB or TB leaves the number unscaled.
                if (sizeinfo[1].Equals("KB"))
                {
                    filesize = filesize * 1024;
                }
                else if (sizeinfo[1].Equals("MB"))
                {
                    filesize = filesize * 1024*1024;
                }
                else if (sizeinfo[1].Equals("GB"))
                {
                    filesize = filesize * 1024*1024*1024;
                }
                else if (sizeinfo[1].Equals("TB"))
                {
                    // The trailing L makes the last product a long; the first three factors,
                    // 1073741824, still fit in an int.
                    filesize = filesize * 1024*1024*1024*1024L;
                }
                // Convert.ToInt64 rounds the double to the nearest whole byte.
                return Convert.ToInt64(filesize);
            } 
        }
        //Folder path of the file
        public string loc
        {
            get
            {
                string[] key_loc = { "Folder path" };
                return getKeyMetaData(key_loc);
            } 
        }
        //Title of the file if any Mostly for documents
        public string title
        {
            get{
                string[] key_title = { "Title", "Subject" };
                return getKeyMetaData(key_title);
            }
        }
        //Returns date in UTCtimeformat
        private DateTime getDateTimeUTC(string date)
        {
            // Encoding to ASCII and back turns each non-ASCII character into '?', and the Replace
            // then makes it a space, so DateTime.Parse sees only ASCII. Any literal '?' is blanked
            // too. Parse uses the current culture and reads the text as local time, which
            // ToUniversalTime then converts.
            ASCIIEncoding ascii_encoding = new ASCIIEncoding();
            byte[] ascii_bytes = ascii_encoding.GetBytes(date);
            string str_ascii = ascii_encoding.GetString(ascii_bytes);
            string date_timestr = str_ascii.Replace('?', ' ');
            return DateTime.Parse(date_timestr).ToUniversalTime();

        }
        //File creatime in UTC timeformat
        public DateTime ctime
        {
            get
            {

                if (m_MetaData.ContainsKey("Created date"))
                {

                    return getDateTimeUTC(m_MetaData["Created date"]);
                }
                // With no created date the current UTC time is returned; mtime returns null in the
                // same case.
                return DateTime.UtcNow;
            }
        }
        //Author name if any
        public string author
        {
            get
            {
                string[] key_author = { "Authors", "Photographer" };
                return getKeyMetaDataNull(key_author);
            }
        }
        //Date in UTC time when the file is last modified
        public DateTime? mtime
        {
            get
            {

                if (m_MetaData.ContainsKey("Date modified"))
                {
                    return getDateTimeUTC(m_MetaData["Date modified"]);
                }
                return null;
            }
        }
        //Rating if any for photos mostly 
        public int? rating
        {
            get
            {
                string[] key_rating = { "Rating" };
                string rating_val = getKeyMetaData(key_rating);
                if (rating_val.Equals("Unrated") || rating_val.Equals(string.Empty))
                {
                    return null;
                }
                // Only the first whitespace-separated token is parsed, so text such as "4 Stars"
                // yields 4. Both "Unrated" and absence give null.
                return Convert.ToInt32(rating_val.Split()[0]);
            }
        }

        //File extension
        public string ext
        {
            get
            {
                return m_fInfo.Extension;
            }
        }
        //Genre if any
        public string[] genre
        {
            get
            {
                // Stays null when there is no Genre value. Otherwise the text is split on
                // semicolons without trimming, so "Rock; Pop" gives "Rock" and " Pop".
                string[] genre = null;
                string[] key_genre = { "Genre" };
                try
                {
                    string genre_val = getKeyMetaData(key_genre);
                    if (genre_val != string.Empty)
                    {
                        genre = genre_val.Split(';');
                    }
                }
                catch (Exception e)
                {
                }
                return genre;

            }
        }
        //Artist Name if any
        public string artist
        {
            get
            {
                string[] key_artist = { "Artists", "Contributing artists"};
                return getKeyMetaDataNull(key_artist);

            }
        }
        //Album Name if any
        public string album
        {
            get
            {
                string[] key_album = { "Album" };
                return getKeyMetaDataNull(key_album);
            }
        }
        //Release year of the file if any Mostly for music and movies
        public int? year
        {
            get
            {
                string[] key_year = { "Year" };
                string year_val = getKeyMetaData(key_year);
                if (year_val.Equals(string.Empty))
                {
                    return null;
                }
                // Parsed as a 16-bit integer, then widened to int.
                return (int)Convert.ToInt16(year_val);
            }
        }

        //Duration if any
        public string duration
        {
           get{

               // Reads System.Media.Duration straight from the file through the Windows API Code
               // Pack, not from m_MetaData. The ShellFile is disposed when the using block ends.
               using (var shellFile = ShellFile.FromFilePath(this.m_path))
               {
                   var durationInNanoSeconds = shellFile.Properties.System.Media.Duration.Value;
                   if (!durationInNanoSeconds.HasValue)
                   {
                       return "";
                   }
                   return formattedDuration(durationInNanoSeconds.Value);
               }
           }
        }
        public static string formattedDuration(double nanoSeconds)
        {
            string formatDur = "";
            if (nanoSeconds > 0)
            {
                //100 nanoSec = 1 tick
                ulong nanoticks = (ulong)nanoSeconds;
                // The value counts 100-nanosecond ticks, so integer division by 10000000 gives
                // whole seconds and drops the remainder. For example, 2450000000 gives 245
                // seconds, formatted "00:04:05". Zero or negative input returns an empty string.
                formatDur = TimeSpan.FromSeconds(nanoticks / 10000000UL).ToString(@"hh\:mm\:ss");

            }
            return formatDur;
        }
        /// <summary>
        /// The duration as total seconds, taken from the Length column text through GetDuration.
        /// Absence gives null; text GetDuration cannot parse gives 0.
        /// </summary>
        public int? dur
        {
            get
            {
                string[] key_dur = { "Length" };
                string dur_val = getKeyMetaData(key_dur);
                if (dur_val.Equals(string.Empty))
                {
                    return null;
                }
                return GetDuration(dur_val);
            }
        }
        
        //Bitrate if any
        public int? bitrate
        {
            get
            {
                string[] key_bitrate = { "Bit rate" };
                string bitrate_val = getKeyMetaData(key_bitrate);
                if (bitrate_val.Equals(string.Empty))
                {
                    return null;
                }
                try
                {
                    // Removes the " kbps" suffix, so "320 kbps" gives 320. Text that is not a
                    // number, or that exceeds the Int16 range, lands in the catch and yields null.
                    return (int)Convert.ToInt16(bitrate_val.Replace(" kbps", ""));
                }
                catch (Exception e)
                {

                }
                return null;
            }
        }
        //Track number if any mostly for music
        public int? tnum
        {
            get
            {
                string[] key_tnum = { "#" };
                string tnum_val = getKeyMetaData(key_tnum);
                if (tnum_val.Equals(string.Empty))
                {
                    return null;
                }
                try
                {
                    // Track text that is not numeric or is outside the Int16 range is caught and
                    // yields null.
                    return (int)Convert.ToInt16(tnum_val);
                }
                catch (Exception e)
                {

                }
                return null;
            }
        }

        //Height of the asset 
        public int? h {
            get
            {
                string[] key_h = { "Frame height" };
                string h_val = getKeyMetaData(key_h);
                if (h_val.Equals(string.Empty))
                {
                    return null;
                }
                try
                {
                    // Removes the " pixels" suffix, so "1080 pixels" gives 1080. Parse failures
                    // give null, as in w.
                    return (int)Convert.ToInt16(h_val.Replace(" pixels", ""));
                }
                catch (Exception e)
                {

                }
                return null;

            }
        }

        //Width of the asset
        public int? w
        {
            get
            {
                string[] key_w = { "Frame width" };
                string w_val = getKeyMetaData(key_w);
                if (w_val.Equals(string.Empty))
                {
                    return null;
                }
                try
                {
                    return (int)Convert.ToInt16(w_val.Replace(" pixels", ""));
                }
                catch (Exception e)
                {

                }
                return null;
            }
        }
        //Combined resolution of the video or image in widthxheight pixels
        public string res
        {
            get
            {
                string resolution = null;
                string[] key_w = { "Frame width" };
                string[] key_h = { "Frame height" };
                string w_val = getKeyMetaData(key_w);
                string h_val = getKeyMetaData(key_h);
                if(!w_val.Equals(string.Empty) && !h_val.Equals(string.Empty))
                {
                    // Joins the raw column texts with their units, so width "1920 pixels" and
                    // height "1080 pixels" give "1920 pixelsx1080 pixels". The result is null
                    // unless both columns are present.
                    resolution = w_val + "x" + h_val;
                }
                return resolution;

            }
        }

        //In case of office 365 documents the shared live link of the asset
        public string origuri
        {
            get
            {
                string[] key_origuri = { "webLink", "weburl" };
                return getKeyMetaDataNull(key_origuri);
                
            }

        }

        //Geo Latitude if any for photos and Movies
        public string latitude
        {
            get
            {
                string[] key_latitude = { "Latitude" };
                return getKeyMetaDataNull(key_latitude);

            }

        }

        //Geo Longitude if any for photos and Movies
        public string longitude
        {
            get
            {
                string[] key_longitude = { "Longitude" };
                return getKeyMetaDataNull(key_longitude);

            }

        }
        //Tags for the asset if any
        public string[] tags
        {
            get
            {
                // Starts as an empty array, so a missing Tags value yields an empty array rather
                // than null, unlike genre, director and editors.
                string[] tags = new string[0];
                string[] key_tags = { "Tags" };
                try
                {
                    string tags_val = getKeyMetaDataNull(key_tags);
                    if (tags_val != null)
                    {
                        tags = tags_val.Split(';');
                    }
                }

                catch (Exception e)
                {
                }
                return tags;

            }
        }
        //Comments if any
        public string comments
        {

            get
            {
                string[] key_comments = { "Comments" };
                return getKeyMetaDataNull(key_comments);
            }
        }
        //Total number of pages if any mostly digital documents
        public int? npages
        {
                
            get
            {
                string[] key_npages = { "Pages" };
                string npages_val = getKeyMetaData(key_npages);
                if (npages_val.Equals(string.Empty))
                {
                    return null;
                }
                try
                {
                    return (int)Convert.ToInt16(npages_val);
                }
                catch (Exception e)
                {

                }
                return null;

            }
        }
        //Total number of editors if any mostly digital documents
        public string[] editors
        {

            get
            {
                string[] editors = null;
                // Reads the same Authors column as author, but splits it on semicolons into
                // separate names.
                string[] key_editors = { "Authors" };
                try
                {
                    string editors_val = getKeyMetaDataNull(key_editors);
                    if (editors_val != null)
                    {
                        editors = editors_val.Split(';');
                    }
                }
                catch (Exception e)
                {
                }
                return editors;
            }
        }
        //Asset description if any for movies pdfs 
        public string desc
        {
            get
            {
                // Description is preferred, then Groups, then Synopsis.
                string[] key_desc = { "Description", "Groups", "Synopsis"};
                return  getKeyMetaDataNull(key_desc);
            }

        }
        //Director if any
        public string[] director
        {
            get
            {
                string[] director = null;
                string[] key_director = { "Directors" };
                try
                {
                    string director_val = getKeyMetaData(key_director);
                    if (director_val != string.Empty)
                    {
                        director = director_val.Split(';');
                    }
                }
                catch (Exception e)
                {
                }
                return director;

            }

        }
        //Length of the audio or video in seconds
        int GetDuration(string readformat)
        {
            int hrsec = 0;
            int minsec = 0;
            int sec = 0;

            try
            {
                // Expects "hh:mm:ss", so "01:02:03" gives 3600 + 120 + 3 = 3723 seconds. Fewer
                // than three parts, non-numeric parts or values beyond Int16 are caught and return
                // 0.
                string[] durations = readformat.Split(':');
                hrsec = Convert.ToInt16(durations[0]) * 3600;
                minsec = Convert.ToInt16(durations[1]) * 60;
                sec = Convert.ToInt16(durations[2]);
                return hrsec + minsec + sec;

            }
            catch (Exception e)
            {

            }
            return 0;
        }

        

        /*
         * Collects the names of the detail columns available in a folder
         */ 
        List<string> GetFolderMetadataDetailsKey(string path)
        {
           // create a list of attribute fetched from folder metadata
            List<string> detailsMetadata = new List<string>();
           
            //objFolder is the object of Folder class with the file path which can be obtained by using function GetShell32NameSpaceFolder(Path)
            objFolder = GetShell32NameSpaceFolder(path);

            //fetch up to "32767" attributes 
            for (int i = 0; i < 32767; i++) // 32767 = 2^15 - 1
            {
                // Passing null as the item returns the header of column i. The loop stops at the
                // first empty header, so columns after a gap are not collected; 32767 caps the
                // loop.
                string header = objFolder.GetDetailsOf(null, i);
                if (string.IsNullOrEmpty(header))
                    break;

                // The list index equals the shell column index, and GetMetadata relies on that
                // when it pairs each header with GetDetailsOf(item, i).
                detailsMetadata.Add(header);
            }

            return detailsMetadata;
        }
        public Dictionary<string, string> GetMetaData()
        {
            // Returns the internal dictionary itself, so a caller's changes to it are seen by
            // every property read afterwards.
            return m_MetaData;
        }
       

        /*
         * Populates available metadata on a specific file Into a dictionary for easy lookup
         */ 
        Dictionary<string, string> GetMetadata(string filePath)
        {
            Dictionary<string, string> tmpMetaData = new Dictionary<string, string>();
            FileInfo file = new FileInfo(filePath);

            //objFolder is the object of Folder class with the file path which can be obtained by using function GetShell32NameSpaceFolder(Path)
            objFolder = GetShell32NameSpaceFolder(file.Directory.ToString());

            // Headers come from the same directory as objFolder, so index i names the value read
            // for column i below.
            List<string> detailsMetadata = GetFolderMetadataDetailsKey(file.Directory.ToString());


            // Walks every item in the directory and keeps going after a match.
            foreach (Shell32.FolderItem2 item in objFolder.Items()) // iterate all files inside objfolder
            {                
                
                // Case is ignored, as the file system does, so filePath may differ in case from
                // the shell's form of the path.
                if (item.Path.Equals(filePath, StringComparison.OrdinalIgnoreCase)) // if the file in the list matches the file path, fetch all the details of the file
                {
                    
                        for (int i = 0; i < detailsMetadata.Count; i++)
                        {
                            string val = objFolder.GetDetailsOf(item, i);
                            // Empty values are skipped, so a key exists only when the shell
                            // returned text for that column.
                            if (!val.Equals(string.Empty))
                            {
                                tmpMetaData.Add(detailsMetadata[i], val);
                            }
                           
                        }
                    
                }
            }
            return tmpMetaData;
        }
    }

}
