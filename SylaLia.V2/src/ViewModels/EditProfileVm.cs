/*
 * Edits the user's name, birth date, gender and avatar photo, starting from the values held by a
 * ProfileVm. Reactive pipelines track the edits. Birth date text is parsed into BirthDate and a
 * validity flag. The edited fields are compared with Profile.User to produce HasChanges. Picked
 * image bytes become a preview ImageSource. SaveChangesCommand is enabled by field changes or a
 * pending photo; it shows a confirmation overlay whose confirm runs ApplyChanges, which validates
 * and sends field updates, then uploads the photo as the avatar, refreshing Profile from each
 * server response.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.Plugin.PhoneNumber;
using SylaLia.V2.Models;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Services.FileUpload;
using SylaLia.V2.Services.Media;
using SylaLia.V2.Services.OverlayPresenter;
using SylaLia.V2.ViewModels.Profile;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SylaLia.V2.ViewModels
{
  public class EditProfileVm : BaseVm, IProfilePhoto
  {
    /// <summary>
    /// Birth dates must lie strictly between these bounds; maxBirthday is fixed at construction to
    /// one day before the local time then.
    /// </summary>
    private readonly DateTimeOffset minBirthday;
    private readonly DateTimeOffset maxBirthday;
    private readonly IFileUploadService fileUploadService;
    private readonly IUsersService userService;
    private readonly IDialogService dialogService;

    public EditProfileVm(ProfileVm profile,
                         IDialogService dialogService,
                         PhoneNumberUtil numberUtil,
                         IMediaService mediaService,
                         Func<ConfirmOverlayVm> confirmOverlayVmFactory,
                         Func<IOverlayPresenter> overlayPresenterFactory,
                         IFileUploadService fileUploadService,
                         IUsersService userService)
    {
      minBirthday = new DateTimeOffset(1920, 01, 01, 0, 0, 0, TimeSpan.Zero);
      maxBirthday = DateTimeOffset.Now.AddDays(-1);

      this.Profile = profile;
      this.userService = userService;
      this.dialogService = dialogService;
      this.fileUploadService = fileUploadService;

      this.PhoneNumber = numberUtil.GetMaskedNumber(profile.PhoneNumber);
      this.Photo = profile.Photo;
      this.Avatar = profile.Avatar;
      // Computed once here; later avatar changes do not update it.
      this.HasPhoto = !this.Avatar.IsDefault();

      var user = this.Profile.User;

      this.FirstName = user.FirstName;
      this.LastName = user.LastName;
      this.BirthDate = user.BirthDate?.Date;
      this.BirthDateStr = this.BirthDate?.ToString(Localize.BirthdayFormat);
      this.CurrentGender = user.Gender;

      // Each new non-default byte array becomes a preview; the stream factory builds a fresh
      // MemoryStream whenever the image source is read, and clearing NewPhotoRaw after upload is
      // filtered out, so the preview is kept.
      this.WhenAnyValue(p => p.NewPhotoRaw)
          .Where(raw => !raw.IsDefault())
          .Select(r => ImageSource.FromStream(() => new System.IO.MemoryStream(r)))
          .ObserveOn(RxApp.MainThreadScheduler)
          .Subscribe(s => this.NewPhoto = s);

      // The action sheet offers only the gallery option; its handler is an async lambda typed as
      // Action, so the command completes when the sheet closes, not when picking ends.
      this.ChangeUserPictureCommand = ReactiveCommand.CreateFromObservable(() => Observable.FromAsync(async () =>
      {
        var avatarActions = new[]
        {
          KeyValuePair.Create<string, Action>(Localize.PickFromGallery, async () =>
          {
            var selectedPhoto = await mediaService.PickJpgAvatar();
            // Empty or cancelled picks leave any earlier pending photo in place.
            if (selectedPhoto.Data.NotNullAndAny())
              this.NewPhotoRaw = selectedPhoto.Data;
          })
        };

        await dialogService.DisplayActionSheet(Localize.ChangeUserPicture, Localize.Cancel, default, avatarActions);
      }, RxApp.TaskpoolScheduler)
      .SubscribeOn(RxApp.TaskpoolScheduler));

      // Private, so it runs only through the confirmation overlay's confirm command.
      this.ApplyChangesCommand = ReactiveCommand.CreateFromTask(async () => await ApplyChanges());

      // Watching Profile.User as well lets the flag recompute against a replaced user object after
      // Profile.Update; the photo is not part of this comparison.
      this.WhenAnyValue(p1 => p1.FirstName,
                       p2 => p2.LastName,
                       p3 => p3.BirthDate,
                       p4 => p4.CurrentGender,
                       p5 => p5.Profile.User)
          .Select(a => a.Item1 != a.Item5.FirstName ||
                       a.Item2 != a.Item5.LastName ||
                       !a.Item3.CompareDate(a.Item5.BirthDate) ||
                       a.Item4 != a.Item5.Gender)
          .ToPropertyEx(this, x => x.HasChanges);

      // WhenAnyValue emits the current value on subscription, so the text set from the loaded
      // birth date is parsed at once and BirthDateIsCorrect gets a real value before any save.
      this.WhenAnyValue(p => p.BirthDateStr)
          .Subscribe(val =>
          {
            // A blank field means no birth date, which counts as valid.
            if (string.IsNullOrWhiteSpace(val))
            {
              this.BirthDate = null;
              this.BirthDateIsCorrect = true;
            }
            else if (DateTimeOffset.TryParseExact(val,
                                                  Localize.BirthdayFormat,
                                                  CultureInfo.InvariantCulture,
                                                  DateTimeStyles.None,
                                                  out var dateOfBirth))
            {
              // The parsed day is rebuilt at midnight UTC and checked with exclusive bounds, so
              // 01.01.1920 itself, or yesterday's date, is rejected.
              this.BirthDate = new DateTimeOffset(dateOfBirth.Year, dateOfBirth.Month, dateOfBirth.Day, 0, 0, 0, TimeSpan.Zero);
              this.BirthDateIsCorrect = this.BirthDate > this.minBirthday && this.BirthDate < this.maxBirthday;
            }
            else
            {
              // Unparseable text clears BirthDate, which usually makes HasChanges true, so
              // ApplyChanges reaches the validity check and shows the alert.
              this.BirthDateIsCorrect = false;
              this.BirthDate = null;
            }
          });

      // Saving is possible with a pending photo alone, even when no field differs.
      var canSave = this.WhenAnyValue(p1 => p1.NewPhotoRaw, p2 => p2.HasChanges).Select(p => !p.Item1.IsDefault() || p.Item2);

      this.SaveChangesCommand = ReactiveCommand.CreateFromTask(async () =>
      {
        var overlayPresenter = overlayPresenterFactory();
        await overlayPresenter.Show(async () =>
        {
          var confirmVm = confirmOverlayVmFactory();
          confirmVm.Title = Localize.WantToSaveChanges;
          // Take(1) limits each overlay's confirm to a single ApplyChangesCommand run; every save
          // builds a new overlay VM.
          confirmVm.ConfirmCommand.Take(1).InvokeCommand(this.ApplyChangesCommand);

          return confirmVm;
        });
      },
      canSave.SubscribeOn(RxApp.TaskpoolScheduler).ObserveOn(RxApp.MainThreadScheduler), RxApp.MainThreadScheduler);
    }

    private async Task ApplyChanges()
    {
      if (this.HasChanges)
      {
        // An early return here also skips the photo upload below.
        if (string.IsNullOrWhiteSpace(this.FirstName) || string.IsNullOrWhiteSpace(this.LastName))
        {
          await this.dialogService.DisplayAlert(Localize.EmptyFirstOrLastName, "", Localize.Ok, "");
          return;
        }

        if (this.BirthDateIsCorrect == false)
        {
          // The format receives the latest allowed date as argument 0 and the earliest as argument
          // 1.
          var message = string.Format(Localize.IncorrectDateOfBirthFormat,
                                      this.maxBirthday.ToString(Localize.BirthdayFormat),
                                      this.minBirthday.ToString(Localize.BirthdayFormat));
          await this.dialogService.DisplayAlert(message, "", Localize.Ok, "");
          return;
        }
        await this.ApplyDataChanges();
      }

      if (!this.NewPhotoRaw.IsDefault())
      {
        await this.ApplyPhotoChanges();
      }
    }

    private async Task ApplyDataChanges()
    {
      // A failed update stops before re-fetching; a successful one reloads the user so Profile,
      // and through it HasChanges, reflect the server's values.
      var updated = await this.RequestAsync(async () =>
      {
        await userService.UpdateUser(new UpdateUserRequest(this.FirstName, this.LastName, this.BirthDate, this.CurrentGender));
      });

      if (!updated) return;

      var user = await this.RequestAsync(async () => await userService.GetUser());

      if (!user.IsDefault())
        this.Profile.Update(user);
    }

    private async Task ApplyPhotoChanges()
    {
      var fileType = FileType.Jpg;
      var ext = fileType.GetExtension();

      // The name joins the role id, an underscore, a fresh GUID and the Jpg extension, so every
      // upload gets a distinct name.
      var fileRequest = new StoredFileInfoData
      {
        OriginalFilename = $"{this.Profile.RoleId}_{Guid.NewGuid().ToString()}{ext}",
        OriginalExtension = ext,
        ContentType = fileType.GetContentType(),
        Bytes = this.NewPhotoRaw
      };

      var fileResult = await this.fileUploadService.UploadFile(fileRequest);

      // On failure NewPhotoRaw is kept, so Save stays enabled and a retry resends the same bytes.
      if (fileResult.Status != FileUploadStatus.Done)
      {
        return;
      }

      var user = await this.RequestAsync(async () => await this.userService.UpdateAvatar(fileResult.FileInfo.Id));

      if (!user.IsDefault())
      {
        this.Profile.Update(user);
        this.Avatar = this.Profile.Avatar;
        // Clearing the pending bytes disables Save unless fields still differ.
        this.NewPhotoRaw = null;
      }
    }

    public string Photo { get; private set; }

    public ExtendedFileInfo? Avatar { get; set; }

    [Reactive] public byte[]? NewPhotoRaw { get; private set; }

    [Reactive] public ImageSource? NewPhoto { get; private set; }

    public bool HasPhoto { get; }

    public bool HasChanges { [ObservableAsProperty] get; }

    public ProfileVm Profile { get; }

    public string PhoneNumber { get; }

    [Reactive] public string? FirstName { get; set; }

    [Reactive] public string? LastName { get; set; }

    [Reactive] public DateTimeOffset? BirthDate { get; set; }

    [Reactive] public string? BirthDateStr { get; set; }

    /// <summary>
    /// Not reactive, so views are not notified of changes; it is read only by ApplyChanges.
    /// </summary>
    public bool BirthDateIsCorrect { get; set; }

    [Reactive] public Gender? CurrentGender { get; set; }

    public Gender[] Genders { get; } = {Gender.Unknown, Gender.Female, Gender.Male};

    public ReactiveCommand<Unit, Unit> ChangeUserPictureCommand { get; }

    public ReactiveCommand<Unit, Unit> SaveChangesCommand { get; }

    private ReactiveCommand<Unit, Unit> ApplyChangesCommand { get; }
  }
}
