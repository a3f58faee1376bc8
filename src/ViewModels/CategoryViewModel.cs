/*
 * Represents one expandable category whose visible items are its terms only while it is expanded.
 * The constructor builds a hidden list of TermViewModel items from the category's terms, sorted by
 * name, with empty names skipped. Setting Expanded adds that list to the visible collection or
 * clears it, raising changes for Expanded and StateIcon.
 */
using MvvmHelpers;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using RentaVik.Models;
using System.ComponentModel;

namespace RentaVik.ViewModels
{
    class CategoryViewModel : ObservableRangeCollection<TermViewModel>
    {
        ObservableRangeCollection<TermViewModel> Products = new ObservableRangeCollection<TermViewModel>();
        private bool _expanded; 
        /// <summary>
        /// Products is filled once here; later expand and collapse only add it to or clear it from
        /// the visible collection.
        /// </summary>
        public CategoryViewModel(HCategory categoty, bool expanded = false)
        {
            this.HCategory = categoty;
            _expanded= expanded;
            foreach (TCategory term in categoty.Terms.OrderBy(t => t.TermName))
            {
                if (!string.IsNullOrEmpty(term.TermName)) Products.Add(new TermViewModel(term));
            }
            if (expanded) base.AddRange(Products, NotifyCollectionChangedAction.Add);
        }
        public CategoryViewModel()
        {
        }
        public bool Expanded
        {
            get
            {
                return _expanded;
            }
            set
            {
                try
                {
                    // Setting the same value does nothing, which keeps a repeated expand from
                    // adding the terms twice.
                    if (_expanded != value)
                    {
                        _expanded = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("Expanded"));
                        OnPropertyChanged(new PropertyChangedEventArgs("StateIcon"));
                        if (_expanded)
                        {
                            base.AddRange(Products, NotifyCollectionChangedAction.Add);
                        }
                        else
                        {
                            Clear();

                        }

                    }
                }
                catch (Exception ex)
                {
                    RentaVik.Logs.Logging.LogException(ex, "CategoryViewModel", "Expanded"); 
                
                }

            }
        }
        public string StateIcon
        {
            get
            {
                return Expanded ? "arrow_a.png" : "arrow_b.png";
            }
        }

        public string Name => HCategory.Name;
        public HCategory HCategory { get; set; }
    }
}
