using System;
using System.IO;
using VelmeLia.Database.Models;
using static VelmeLia.Utils.FileManagerUtil;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Abstract
{
    [ContentProperty(nameof(Source))]
    public class ImageProdutoExtension : IMarkupExtension
    {
        private readonly Produto _produto;

        public byte[] Source { get; set; }

        public ImageProdutoExtension()
        {
        }

        public ImageProdutoExtension(Produto Item) 
        {
             _produto = Item;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Source only gates the lookup; its bytes are never read. The parameterless
            // constructor names no product, so there is no file to look up.
            if (Source == null || _produto == null)
            {
                return null;
            }
            // The file name is the product Id with ".jpg", as the product sync stores it.
            if (FileManager.IsFileExist(_produto.Id + ".jpg"))
            {
                // The factory reads the file each time the stream is requested, not once here.
                return ImageSource.FromStream(() => new MemoryStream(FileManager.GetFile(_produto.Id + ".jpg")));
            }
            return null;
        }
    }
}
