/*
 * Loads brand records from the remote "brands" endpoint into a shared static list, sets badge
 * image names on each brand from its "Yes" flags, and serves lookups by id, UPC prefix, category
 * id and title search, mostly as alphabetical letter groups. Getters call LoadBrandsAsync lazily
 * while brandsLoaded is false. Every grouping method overwrites the shared brandList field and
 * returns it, so a grouping that throws returns whatever the previous call left there. The file
 * also holds the grouping collection those results use, a category cache keyed by term id, and a
 * location helper over MAUI Geolocation.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using RentaVik.Logs;
using RentaVik.Models;
using Newtonsoft.Json;

namespace RentaVik.Services;

public sealed class BrandsService
{
    /// <summary>
    /// Replaced as a whole by each successful load; GetBrands hands out copies rather than this
    /// list itself.
    /// </summary>
    public static List<Brand> brands = new(); //Only accessed in Services
    /// <summary>
    /// Set to true only after deserializing and badge assignment both succeed, and reset to false
    /// on any exception, so the next getter call retries the download.
    /// </summary>
    public static bool brandsLoaded;
    /// <summary>
    /// "#" plus the 26 uppercase letters as one-character strings; grouping maps a title whose
    /// first character is not in this list to the "#" group.
    /// </summary>
    public static readonly List<string> AlpList =
        "#ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray().Select(x => x.ToString()).ToList();

    /// <summary>
    /// Holds the latest grouped result from whichever grouping method ran last, shared across all
    /// callers.
    /// </summary>
    public static List<ObservableGroupCollection<string, Brand>> brandList = new();

    /// <summary>
    /// Exceptions are logged here and not rethrown, so callers never see a failed load; they only
    /// see brandsLoaded still false and brands unchanged.
    /// </summary>
    public static async Task LoadBrandsAsync()
    {
        var categoryString = string.Empty;
        try
        {
            var watch = new Stopwatch();
            watch.Start();
            categoryString = await APIConnection.GetData("brands", true);
            watch.Stop();
            watch.Reset();

            watch.Start();
            List<Brand> downloaded = null;
            // JSON parsing runs on a thread-pool thread so a large payload is not parsed on the
            // calling thread.
            await Task.Run(() =>
            {
                downloaded = JsonConvert.DeserializeObject<List<Brand>>(categoryString);
            });
            // Duplicates are removed with Brand's default equality comparer. An empty body parses
            // to null and throws here, so the shared list keeps the brands it had.
            brands = downloaded.Distinct().ToList();
            watch.Reset();
            watch.Start();

            // Each flag matches by substring, so "Yes" or "Yes, certified" sets the badge, while
            // null, empty or any other text clears the image name to "".
            brands.ForEach(br =>
            {
                if (!string.IsNullOrEmpty(br.field_logo_user) && br.field_logo_user.Contains("Yes"))
                    br.img_LB = "lblogocolor.png";
                else
                    br.img_LB = "";

                if (!string.IsNullOrEmpty(br.field_parent_company_certified) && br.field_parent_company_certified.Contains("Yes"))
                    br.img_Parent_Company = "subsidiary.png";
                else
                    br.img_Parent_Company = "";

                if (!string.IsNullOrEmpty(br.canadian_company) && br.canadian_company.Contains("Yes"))
                    br.img_Canadian_Company = "canadian.png";
                else
                    br.img_Canadian_Company = "";
            });
            // Set last, so a throw in any earlier step leaves the flag false.
            brandsLoaded = true;
            watch.Stop();
        }
        catch (Exception ex)
        {
            brandsLoaded = false;
            Logging.LogException(ex, "BrandsService", "LoadBrandsAsync");
        }
    }

    /// <summary>
    /// If the load fails, this returns a copy of whatever brands already holds, which is empty
    /// before any successful load.
    /// </summary>
    public static async Task<List<Brand>> GetBrands()
    {
        var liBrands = new List<Brand>();
        if (!brandsLoaded) await LoadBrandsAsync();
        liBrands = new List<Brand>(brands); //copy, avoids cross thread exception
        return liBrands;
    }

    /// <summary>
    /// Never returns null: a null or empty id, an empty list or no exact nid match yields a new
    /// blank Brand. It does not trigger a load, so it finds nothing before LoadBrandsAsync has
    /// succeeded.
    /// </summary>
    public static Brand GetBrandById(string id)
    {
        Brand b = null;
        if (!string.IsNullOrEmpty(id) && brands.Count > 0) b = brands.FirstOrDefault(br => br.nid == id);
        return b ?? new Brand();
    }
    
    /// <summary>
    /// Results only go to the interface log. Each brand's upc_prefix is split on commas, and every
    /// non-empty trimmed entry is logged, then every entry is logged again. For "123, ,456" there
    /// are three entries; the middle one trims to empty and is counted as empty.
    /// </summary>
    public static async Task GetUPCBrandPrefixAnalytics()
    {
        if (!brandsLoaded) await LoadBrandsAsync().ConfigureAwait(true);
        try
        {
            var brandsCount = 0;
            var prefixCount = 0;
            var emptyPrefixCount = 0;
            var emptyPrefixList = new List<Brand>();
            var tmp_upc_prefix = "";
            var number_of_brands_processed = 0;
            var charSeparators = new char[] { ',' };

            brandsCount = brands.Count;
            if (brandsCount > 0)
            {
                foreach (var br in brands)
                {
                    number_of_brands_processed++;
                    // A null prefix becomes "", and splitting "" gives one empty entry, so a brand
                    // with no prefix counts once as an empty prefix.
                    tmp_upc_prefix = br.upc_prefix ?? "";
                    var prefix_array = tmp_upc_prefix.Split(charSeparators);
                    string tmp_entry;

                    foreach (var entry in prefix_array)
                    {
                        prefixCount++;

                        tmp_entry = entry.Trim();
                        if (tmp_entry.Length == 0)
                        {
                            emptyPrefixCount++;
                            emptyPrefixList.Add(br);
                        }
                        else
                        {
                            Logging.LogsInterface("Found match for brand =  " + br.title + " prefix array has " +
                                                  prefix_array.Length + " elements:");
                            Logging.LogsInterface("<" + tmp_entry + ">");
                            Logging.LogsInterface("\n\n");
                        }
                    }

                    foreach (var entry in prefix_array)
                    {
                        tmp_entry = entry.Trim();
                        Logging.LogsInterface($"All upc-Prefixes or this brand:\n\n");
                        Logging.LogsInterface("<" + tmp_entry + ">");
                        Logging.LogsInterface("\n\n");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logging.LogException(ex, "BrandsService", "GetUPCBrandPrefixAnalytics");
        }
    }

    /// <summary>
    /// Returns an empty list for a null or empty code, an empty brand list or any exception. The
    /// try around the load does not catch load failures, since LoadBrandsAsync logs and swallows
    /// its own errors.
    /// </summary>
    public static async Task<List<Brand>> GetBrandByUPC(string upcCode)
    {
        var listBrands = new List<Brand>();
        if (!brandsLoaded)
            try
            {
                await LoadBrandsAsync();
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "BrandsService", "GetBrandByUPC");
            }

        try
        {
            if (!string.IsNullOrEmpty(upcCode) && brands.Count > 0)
            {
                // Only the first six characters are kept, with leading zeros removed: "0012345678"
                // becomes "001234" and then "1234". Codes of six characters or fewer keep their
                // zeros here; the comparison below strips them.
                if (upcCode.Length > 6) upcCode = upcCode.Substring(0, 6).TrimStart(new[] { '0' });

                // Prefixes split on commas and spaces, so "123, 456" yields "123" and "456". A
                // brand matches if any prefix, zeros stripped, starts with the code, zeros
                // stripped, and is at least as long as the code. For code "1234", prefix
                // "01234567" matches. A code of only zeros strips to empty and matches nothing.
                listBrands = brands.Where(br => !string.IsNullOrEmpty(br.upc_prefix) 
                && br.upc_prefix.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(fullUPC => !string.IsNullOrEmpty(fullUPC)
                && fullUPC.Trim().Length >= upcCode.Trim().Length
                && upcCode.TrimStart(new[] { '0' }).Length > 0
                && fullUPC.TrimStart(new[] { '0' }).StartsWith(upcCode.TrimStart(new[] { '0' }))
                )).ToList();
            }
        }
        catch (Exception ex)
        {
            Logging.LogException(ex, "BrandsService", "GetBrandByUPC");
        }

        return listBrands;
    }
    
    /// <summary>
    /// Titles are ordered before grouping, and GroupBy keeps keys in order of first appearance, so
    /// groups follow the title order. The first character is uppercased before the AlpList check,
    /// so "apple" goes under "A". A null or empty title throws, and the previous brandList is
    /// returned.
    /// </summary>
    public static async Task<List<ObservableGroupCollection<string, Brand>>> GetGroupBrandList()
    {
        try
        {
            var brands = await GetBrands();
            brandList = brands
                .OrderBy(p => p.title)
                .GroupBy(p => AlpList.Contains(p.title[0].ToString().ToUpper())
                    ? p.title[0].ToString().ToUpperInvariant()
                    : "#")
                .Distinct()
                .Select(p => new ObservableGroupCollection<string, Brand>(p)).ToList();
        }
        catch (Exception ex)
        {
            Logging.LogException(ex, "BrandsService", "GetGroupBrandList");
        }

        return brandList;
    }

    /// <summary>
    /// Keeps brands whose comma-separated category_ids contain tId exactly after trimming. For
    /// example, " 12, 40" matches "40" but not "4". When nothing matches, brandList becomes an
    /// empty list.
    /// </summary>
    public static async Task<List<ObservableGroupCollection<string, Brand>>> GetBrandListByTermId(string tId)
    {
        var fBrands = new List<Brand>();
        try
        {
            var brands = await GetBrands();
            foreach (var brand in brands)
                if (!string.IsNullOrEmpty(brand.category_ids?.Trim()))
                {
                    var ids = brand.category_ids.Split(',');
                    if (ids.Any(i => i.Trim() == tId))
                        fBrands.Add(brand);
                }

            brandList = fBrands
                .OrderBy(p => p.title)
                .GroupBy(p => AlpList.Contains(p.title[0].ToString().ToUpper())
                    ? p.title[0].ToString().ToUpperInvariant()
                    : "#")
                .Distinct()
                .Select(p => new ObservableGroupCollection<string, Brand>(p)).ToList();
        }
        catch (Exception ex)
        {
            Logging.LogException(ex, "BrandsService", "GetBrandListByTermId");
        }

        return brandList;
    }

    /// <summary>
    /// Groups a list the caller supplies, on a thread-pool thread, and writes the shared brandList
    /// from that thread. A null list throws inside the task and returns the previous brandList.
    /// </summary>
    public static Task<List<ObservableGroupCollection<string, Brand>>> GetBrandListByTermId(
        List<Brand> listbrands)
    {
        Microsoft.Maui.Devices.DisplayInfo mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
        return Task.Run(() =>
        {
            var brands = new List<Brand>();
            try
            {
                brands = listbrands;
                brandList = brands
                    .OrderBy(p => p.title)
                    .GroupBy(p => AlpList.Contains(p.title[0].ToString().ToUpper())
                        ? p.title[0].ToString().ToUpperInvariant()
                        : "#")
                    .Distinct()
                    .Select(p => new ObservableGroupCollection<string, Brand>(p)).ToList();
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, "BrandsService", " GetBrandListByTermId");
            }

            return brandList;
        });
    }

    /// <summary>
    /// First narrows to brands in termId's category, using the same rule as GetBrandListByTermId,
    /// then keeps titles containing searchText without regard to case. For example, "ola" matches
    /// "Granola". An empty searchText matches every title. A null searchText throws, and the
    /// previous brandList is returned.
    /// </summary>
    public static async Task<List<ObservableGroupCollection<string, Brand>>> GetGroupBrandList(
        string searchText, string? termId = null)
    {
        var sBrands = new List<Brand>();
        try
        {
            var brands = await GetBrands();

            if (!string.IsNullOrEmpty(termId))
            {
                foreach (var brand in brands)
                    if (!string.IsNullOrEmpty(brand.category_ids?.Trim()))
                    {
                        var ids = brand.category_ids.Split(',');
                        if (ids.Any(i => i.Trim() == termId))
                            sBrands.Add(brand);
                    }

                brands = sBrands;
            }

            sBrands = brands.Where(b => b.title.ToUpper().Contains(searchText.ToUpper())).ToList();

            // No matches resets brandList to an empty list, so the caller never gets stale groups
            // for a search that found nothing.
            if (sBrands != null && sBrands.Count > 0)
                brandList = sBrands
                    .OrderBy(p => p.title)
                    .GroupBy(p => AlpList.Contains(p.title[0].ToString().ToUpper())
                        ? p.title[0].ToString().ToUpperInvariant()
                        : "#")
                    .Distinct()
                    .Select(p => new ObservableGroupCollection<string, Brand>(p)).ToList();
            else
                brandList = new List<ObservableGroupCollection<string, Brand>>();
        }
        catch (Exception ex)
        {
            Logging.LogException(ex, "BrandsService", "GetGroupBrandList");
        }

        return brandList;
    }

    /// <summary>
    /// Returns an empty list when brands is null or no load has succeeded. The copies carry only
    /// title, nid, canadian_company and the image names.
    /// </summary>
    private static List<Brand> TruncateTitles(List<Brand> brands, double width = 0, double height = 0)
    {
        var retValue = new List<Brand>();
        if (brands != null && brandsLoaded)
        {
            var trunTitle = 27;
            Brand b;
            foreach (var brnd in brands)
            {
                b = new Brand();
                // Starts at 25 characters and drops 3 for each badge shown. With all three flags
                // set, the limit is 16, so a 20-character title becomes its first 16 characters
                // plus "...". When width exceeds height, the full title is kept.
                trunTitle = 25;
                if (!string.IsNullOrEmpty(brnd.canadian_company) && brnd.canadian_company.Contains("Yes"))
                    trunTitle -= 3;
                if (!string.IsNullOrEmpty(brnd.field_parent_company_certified) &&
                    brnd.field_parent_company_certified.Contains("Yes"))
                    trunTitle -= 3;
                if (!string.IsNullOrEmpty(brnd.field_logo_user) && brnd.field_logo_user.Contains("Yes"))
                    trunTitle -= 3;
                if (width > height)
                    b.title = brnd.title;
                else
                    b.title = brnd.title.Length <= trunTitle ? brnd.title : brnd.title.Substring(0, trunTitle) + "...";

                b.nid = brnd.nid;
                b.canadian_company = brnd.canadian_company;
                b.img_LB = brnd.img_LB;
                b.img_Canadian_Company = brnd.img_Canadian_Company;
                b.img_Parent_Company = brnd.img_Parent_Company;
                retValue.Add(b);
            }
        }

        return retValue;
    }
}

/// <summary>
/// The base collection holds the group's items and Key holds the group's key, for grouped list
/// binding. getItems is a second, separate collection built from the same group, so adding or
/// removing items in one does not change the other.
/// </summary>
public class ObservableGroupCollection<S, T> : ObservableCollection<T>
{
    private readonly S _key;
    private readonly ObservableCollection<T> _value;

    public ObservableGroupCollection(IGrouping<S, T> group)
        : base(group)
    {
        _key = group.Key;

        _value = new ObservableCollection<T>(group);

    }

    public S Key => _key;

    public ObservableCollection<T> getItems => _value;
}

public class CategoryService
{
    /// <summary>
    /// Keyed by tid. Dictionary.Add throws on a repeated tid, which stops filling at that point but
    /// keeps the entries already added.
    /// </summary>
    private static Dictionary<string, Category> Categorys = new(); //Only accessed in Services
    private static List<Category> liCategory = new();

    public static async Task<List<Category>> GetCategories()
    {
        var categories = new List<Category>();
        try
        {
            // Loads only while the dictionary is empty, so if a load produced no categories, every
            // call downloads again.
            if (Categorys.Count == 0 || Categorys == null) await LoadCategories().ConfigureAwait(true);
            categories = liCategory;
        }
        catch (Exception ex)
        {
            Logging.LogException(ex, "CategoryService", "GetCategories");
        }

        return categories;
    }

    /// <summary>
    /// Takes comma-separated tids, so "3, 7" looks up "3" and "7". An unknown key throws, is
    /// logged, and the method returns only the categories found before that key. A null key returns
    /// an empty list.
    /// </summary>
    public static async Task<List<Category>> GetCategoriesByKeys(string key)
    {
        var categories = new List<Category>();
        List<string> keys = new();
        try
        {
            if (Categorys.Count == 0 || Categorys == null) await LoadCategories();
            keys = key.Split(',').ToList();

            foreach (var k in keys) categories.Add(Categorys[k.Trim()]);
        }
        catch (Exception ex)
        {
            Logging.LogException(ex, "CategoryService", "GetCategoriesByKeys");
        }

        return categories;
    }

    /// <summary>
    /// Matches the four known vocabularies case-insensitively and sets DisplaySequence 0 to 3;
    /// other categories keep their deserialized value. Returns true even when the list is empty or
    /// the dictionary fill failed; it returns false only on an exception here, such as a null
    /// vocabulary_id.
    /// </summary>
    public static async Task<bool> LoadCategories()
    {
        var isLoaded = false;
        var categoryString = string.Empty;
        try
        {
            categoryString = await APIConnection.GetData("categories", false);
            liCategory = JsonConvert.DeserializeObject<List<Category>>(categoryString);
            if (liCategory != null && liCategory.Count > 0)
            {
                liCategory.ForEach(c =>
                {
                    if (c.vocabulary_id.ToLower() == "cosmetics") c.DisplaySequence = 0;
                    if (c.vocabulary_id.ToLower() == "personal_care") c.DisplaySequence = 1;
                    if (c.vocabulary_id.ToLower() == "household_products") c.DisplaySequence = 2;
                    if (c.vocabulary_id.ToLower() == "animal_care") c.DisplaySequence = 3;
                });
                AddCategoriesToDictionary(liCategory);
            }

            isLoaded = true;
        }
        catch (Exception ex)
        {
            Logging.LogException(ex, "CategoryService", "LoadCategories");
        }

        return isLoaded;
    }

    private static bool AddCategoriesToDictionary(List<Category> categories)
    {
        var retValue = false;
        try
        {
            foreach (var c in categories) Categorys.Add(c.tid, c);
            retValue = true;
        }
        catch (Exception e)
        {
            Logging.LogException(e, "CategoryService", "AddCategoriesToDictionary");
        }

        return retValue;
    }
}

public class LocationService
{

    private static CancellationTokenSource _cancelTokenSource;
    private static bool _isCheckingLocation;

    /// <summary>
    /// Reads the cached last-known position without requesting a new fix. A missing position or any
    /// error gives "None".
    /// </summary>
    public static async Task<string> GetCachedLocation()
    {
        try
        {
            var location = await Geolocation.Default.GetLastKnownLocationAsync();
            if (location != null) 
                return $"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}";
        }
        catch (FeatureNotSupportedException)
        {
        }
        catch (FeatureNotEnabledException)
        {
        }
        catch (PermissionException)
        {
        }
        catch (Exception)
        {
            // Unable to get location
        }

        return "None";
    }
    
    
    /// <summary>
    /// Requests a medium-accuracy fix with a 10-second timeout. A timeout, a cancellation or any
    /// other error gives "None".
    /// </summary>
    public static async Task<string> GetCurrentLocation()
    {
        try
        {
            _isCheckingLocation = true;

            var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));

            // A new token source is stored on every call, so CancelRequest affects only the most
            // recent request.
            _cancelTokenSource = new CancellationTokenSource();

            var location = await Geolocation.Default.GetLocationAsync(request, _cancelTokenSource.Token);

            if (location != null)
                return
                    $"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}";
        }
        catch (Exception)
        {
            // Unable to get location
        }
        finally
        {
            // Cleared in finally, so CancelRequest does nothing once the request has ended,
            // whether it succeeded or failed.
            _isCheckingLocation = false;
        }

        return "None";
    }

    /// <summary>
    /// An instance method over static state; it cancels only while a request is in flight and not
    /// already cancelled.
    /// </summary>
    public void CancelRequest()
    {
        if (_isCheckingLocation && _cancelTokenSource != null && !_cancelTokenSource.IsCancellationRequested)
            _cancelTokenSource.Cancel();
    }
}
