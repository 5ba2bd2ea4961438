/*
 * Offers a searchable pick list: Initialize takes a Dictionary<object, string> from the "lista"
 * parameter and OnPesquisar filters it by the Pesquisar text. A caller gets a Task from GetItem,
 * and the task completes with the key/value pair the user taps in SelecionaItem. GetItem must run
 * before the first tap, since it creates the completion source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using VelmeLia.Models;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class PesquisarPageViewModel : ViewModelBase
    {
        private Dictionary<object, string> _listaRaw;

        private TaskCompletionSource<KeyValuePair<object, string>> _taskCompletionSource;
        
        private Dictionary<object,string> _lista;

        public ICommand PesquisarCommand { get; }
        public ICommand SelecionaItemCommand { get; }
        
        public string Pesquisar { get; set; }

        public Dictionary<object, string> Lista
        {
            get => _lista;
            set => SetProperty(ref _lista, value);
        }

        public void OnPesquisar()
        {
            // The match is a case-insensitive substring test on the value: "ab" matches "CABO".
            // Empty or null search text shows the whole raw dictionary.
            if (!string.IsNullOrEmpty(Pesquisar))            
                Lista = _listaRaw.Where(l => l.Value.ToUpper().Contains(Pesquisar.ToUpper()))
                    .ToDictionary(k => k.Key, v => v.Value);                        
            else            
                Lista = _listaRaw;            
        }

        public PesquisarPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            PesquisarCommand = new Command(OnPesquisar);
            SelecionaItemCommand = new Command(SelecionaItem);
        }

        public void SelecionaItem(object item)
        {
            var itemNew = (ListViewExTappedParam) item;
            // Completes the task returned by GetItem; a second tap before the page has closed is
            // ignored.
            _taskCompletionSource.TrySetResult((KeyValuePair<object, string>)itemNew.Item);
        }
        

        public Task<KeyValuePair<object,string>> GetItem()
        {
            // Each call replaces the completion source, so taps complete only the most recently
            // returned task.
            _taskCompletionSource = new TaskCompletionSource<KeyValuePair<object, string>>();
            return _taskCompletionSource.Task;
        }

        public override void Initialize(INavigationParameters parameters)
        {
            if (parameters != null)
            {
                if (parameters["lista"] != null)
                {
                    // Values of any other type are ignored, and Lista stays as it was.
                    if (parameters["lista"] is Dictionary<object, string>)
                    {
                        _listaRaw = (Dictionary<object, string>)parameters["lista"];
                        OnPesquisar();
                    }
                }
            }
        }
    }
}
