// Phone stand-in, favourites: MD_ADD_URL_LINK_TO_FAVORITES (a URLLINK) becomes a .url file
// named after the title in \Windows\Favorites\ of the phone folder.
using System;
using System.IO;
using TalvoVik;

partial class Phone
{
    partial void RegisterFavorites()
    {
        handlers[ClientHandler.MD_ADD_URL_LINK_TO_FAVORITES] = data =>
        {
            URLLINK url = FromBytes<URLLINK>(data);
            string title = url.title.Trim();
            // Characters a Windows CE file name cannot hold.
            foreach (char c in "\\/:*?\"<>|\0")
                title = title.Replace(c, '_');
            string path = Local(@"\Windows\Favorites\" + title + ".url");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "[InternetShortcut]\r\nURL=" + url.link + "\r\n");
            Console.WriteLine(@"favourite added: \Windows\Favorites\" + title + ".url -> " + url.link);
        };
    }
}
