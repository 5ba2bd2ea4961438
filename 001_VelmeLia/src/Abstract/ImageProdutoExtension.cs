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
            // Source only gates the lookup; its bytes are never read.
            if (Source == null)
            {
                return null;
            }
            // The file name is the product Id followed directly by "jpg" with no dot, so stored
            // files must use that exact name. The parameterless constructor leaves _produto null,
            // and this line then throws when Source is set.
            if (FileManager.IsFileExist(_produto.Id + "jpg"))
            {
                // The factory reads the file each time the stream is requested, not once here.
                return ImageSource.FromStream(() => new MemoryStream(FileManager.GetFile(_produto.Id + "jpg")));
            }
            return null;
        }
    }
}
