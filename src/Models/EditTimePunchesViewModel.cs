using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using DraveLia.MyProjectName.Models.UC;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using DraveLia.MyProjectName.Settings;
using DraveLia.MyProjectName.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DraveLia.MyProjectName.Models;

public partial class EditTimePunchesViewModel : ObservableObject
{
    [ObservableProperty]
    private long userId;

    [ObservableProperty]
    private ObservableCollection<GroupData> firstWeek = [];

    [ObservableProperty]
    private ObservableCollection<GroupData> secondWeek = [];

    private readonly Service7ShiftApp _sevenShiftApp;
    private readonly Option7Shifts _settings7Shifts;
    private readonly QueryToolbarViewModel _queryToolbar;
    private EditTimePunchesWindow _window;
    private int _queries;

    public EditTimePunchesViewModel(IServiceProvider serviceProvider, QueryToolbarViewModel model)
    {
        _sevenShiftApp = serviceProvider.GetService<Service7ShiftApp>();
        _settings7Shifts = serviceProvider.GetService<IOptions<Option7Shifts>>().Value;
        _queryToolbar = model;

        _queryToolbar.QueryEvent += QueryToolbarQueryEvent;
    }

    private async void QueryToolbarQueryEvent(object sender, QueryToolbarViewModel.QueryToolbarArgs e)
    {
        var query = ++_queries;
        FirstWeek.Clear();
        SecondWeek.Clear();

        // 选择了部门, location or department null表示还没有选择
        if (e.Location == null || e.Department == null) return;

        // AvailableDays is assumed to be non-empty and in date order; its first key and the
        // midnight ending its last day bound the whole fetch, and First() throws on an empty set.
        var start = e.SelectDate.AvailableDays.First().Key;
        var end = e.SelectDate.AvailableDays.Last().Key.AddDays(1);

        // A user id of 0 stands for no employee selected, so the same value is passed to the punch
        // query and kept in UserId.
        UserId = e.User == null ? 0 : e.User.Id;

        // One call fetches the whole period, 200 punches a page, newest first; the days below are
        // then cut from this single result.
        var clockIns = await _sevenShiftApp.GetListTimePunchesAsync(_settings7Shifts.CompanyId, e.Location.Id, e.Department.Id, 0, UserId, start, end, true, 200L, "clocked_in.desc");
        // A later query has cleared the grids meanwhile and fills them itself.
        if (query != _queries) return;
        // The first seven days fill FirstWeek and the rest fill SecondWeek, so a two-week period
        // becomes one week per grid.
        foreach (var day in e.SelectDate.AvailableDays.Take(7))
        {
            var clockIn = new GroupData
            {
                Date = day.Key,
                List = clockIns.Data.Where(x => x.ClockedInDateTime.Date == day.Key.Date).ToList()
            };

            // Each day is padded to at least four rows with blank punches; a day with more than
            // four keeps them all.
            for (int i = clockIn.List.Count; i < 4; i++)
            {
                clockIn.List.Add(new RespTimePunchDto());
            }

            // Blank rows get the service reference too, so every row can reach it.
            clockIn.List.ForEach(x => x.SevenShiftApp = _sevenShiftApp); //为每个list保存一个参考
            FirstWeek.Add(clockIn);
        }

        foreach (var day in e.SelectDate.AvailableDays.Skip(7))
        {
            var clockIn = new GroupData
            {
                Date = day.Key,
                List = clockIns.Data.Where(x => x.ClockedInDateTime.Date == day.Key.Date).ToList()
            };

            for (int i = clockIn.List.Count; i < 4; i++)
            {
                clockIn.List.Add(new RespTimePunchDto());
            }

            clockIn.List.ForEach(x => x.SevenShiftApp = _sevenShiftApp); //为每个list保存一个参考
            SecondWeek.Add(clockIn);
        }

        //第一次运行时load不会触发，先判断是否load过
        if (_window.DataContext == null) _window.DataContext = this;
    }

    /// <summary>
    /// The userId argument is not stored; UserId is set only by the toolbar query.
    /// </summary>
    public void ShowDialog(long userId)
    {
        // _window must be set here before any query runs, because the query handler reads
        // _window.DataContext.
        _window = new EditTimePunchesWindow();
        _window.QueryToolbar.DataContext = _queryToolbar;
        _window.ShowDialog();
    }

    public class GroupData
    {
        public DateTime Date { get; set; }

        public List<RespTimePunchDto> List { get; set; }
    }
}
